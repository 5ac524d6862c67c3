<%@ Page Language="C#" Inherits="CallAlert._Default" %>
