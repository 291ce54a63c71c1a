/*
 * Checks the sign-in state read through CoreWrapper before and after a user is stored with
 * SharedAuthority, deleting the SSO registry key at both ends so the test starts and finishes with
 * no stored user.
 */
using System.Collections.Generic;
using EvritraIDSSOEx = Evritra.WelcomeApp.Shared.Services.SSO.EvritraIDSSOEx;
using Microsoft.Win32;
using PriroNia.Utilities;
using Xunit;

namespace PriroNia.Tests
{
    public class SignInTests
    {
        [Fact]
        public void EvritraIdStateIsNoneUntilTheSignInServiceHoldsAUser()
        {
            // The false argument makes a missing key not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\EvritraFirstRunExperience\SSO", false);
            var state = (EvritraIDResult)CoreWrapper.GetEvritraIdState(new Dictionary<string, object>());
            Assert.Equal("none", state.status);
            Assert.Null(state.userName);

            EvritraIDSSOEx.GetInstance().SharedAuthority("uad", "token", "Ada Lovelace", "device");
            state = (EvritraIDResult)CoreWrapper.GetEvritraIdState(new Dictionary<string, object>());
            Assert.Equal("alreadySignedIn", state.status);
            Assert.Equal("Ada Lovelace", state.userName);
            // The stored full name is expected back split into first and last name.
            Assert.Equal("Ada", state.firstName);
            Assert.Equal("Lovelace", state.lastName);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\EvritraFirstRunExperience\SSO", false);
        }
    }
}
