<%@ Page Language="C#" ContentType="text/xml" %><CiscoIPPhoneText><Title>CallAlert</Title><Text><%= HttpUtility.HtmlEncode(Request.QueryString["t"]) %></Text></CiscoIPPhoneText>
