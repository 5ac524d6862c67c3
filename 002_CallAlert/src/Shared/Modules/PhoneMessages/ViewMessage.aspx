<%@ Page Language="C#" Inherits="Shared.Modules.PhoneMessages.ViewMessage" %>
