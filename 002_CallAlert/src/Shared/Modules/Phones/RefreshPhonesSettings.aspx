<%@ Page Language="C#" Inherits="Shared.Modules.Phones.RefreshPhonesSettings" %>
