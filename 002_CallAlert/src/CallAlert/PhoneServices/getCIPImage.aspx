<%@ Page Language="C#" Inherits="CallAlert.getCIPImage" %>
