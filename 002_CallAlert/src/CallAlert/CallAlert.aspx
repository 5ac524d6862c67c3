<%@ Page Language="C#" Inherits="CallAlert.CallAlertWizard" %>
<%@ Register TagPrefix="uc" TagName="TriggerStep" Src="~/Modules/TriggerWizard/TriggerStep.ascx" %>
<%@ Register TagPrefix="uc" TagName="ActionEditor" Src="~/Modules/TriggerWizard/ActionEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="TriggerActionsStep" Src="~/TriggerActionsStep.ascx" %>
<html>
<body>
<form id="Form1" runat="server">
  <asp:Panel ID="step1Panel" runat="server">
    Step 1: the trigger
    <uc:TriggerStep ID="triggerStep" runat="server" />
  </asp:Panel>
  <asp:Panel ID="step2Panel" runat="server">
    Step 2: the actions
    <uc:ActionEditor ID="actionEditor" runat="server" />
  </asp:Panel>
  <asp:Panel ID="step3Panel" runat="server">
    Step 3: the trigger's actions
    <uc:TriggerActionsStep ID="triggerActionsStep" runat="server" />
  </asp:Panel>
  <asp:Button ID="previousButton" runat="server" Text="Previous" OnClick="previous_OnClick" />
  <asp:Button ID="nextButton" runat="server" Text="Next" OnClick="next_OnClick" />
</form>
</body>
</html>
