<%@ Page Language="C#" Inherits="CallAlert.ShowLog" %>
