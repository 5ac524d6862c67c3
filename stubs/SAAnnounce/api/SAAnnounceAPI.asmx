<%-- Stand-in for SA-Announce's web service: the class is App_Code/SAAnnounceAPI.cs. --%>
<%@ WebService Language="C#" Class="SAAnnounce.SAAnnounceAPI" %>
