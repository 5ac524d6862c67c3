/*
 * Checks the sign-in flow with a fresh Browser that has not logged in: the redirect to Login.aspx
 * carrying a return address, and the replies to a wrong user name or password.
 */
using System;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class SiteTests
    {
        [Fact]
        public void TheSiteSendsAnAnonymousUserToLogInAndBackToActions()
        {
            Browser browser = new Browser();
            browser.get("");
            Assert.StartsWith(CallAlertHost.Site + "Login.aspx?ReturnUrl=", browser.url);
            // The return address arrives encoded, so it is decoded before searching for
            // Actions.aspx.
            Assert.Contains("Actions.aspx", Uri.UnescapeDataString(browser.url));

            browser.post("loginHidden", "userName", "ADMIN", "password", "adminpass");
            Assert.Equal(CallAlertHost.Site + "Actions.aspx", browser.url);
        }

        [Fact]
        public void AWrongUserNameOrPasswordIsRefused()
        {
            Browser browser = new Browser();
            browser.get("Login.aspx");
            Assert.Contains("Wrong User Name", browser.post("loginHidden", "userName", "someone", "password", "adminpass"));
            // The user name differs only in case from the ADMIN accepted earlier, so the refusal
            // comes from the password's case.
            Assert.Contains("Wrong password", browser.post("loginHidden", "userName", "admin", "password", "AdminPass"));
            Assert.EndsWith("Login.aspx", browser.url);
        }
    }
}
