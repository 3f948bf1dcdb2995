/*
 * Drives a PluginEntry through HandleAppRequest with ContractRequest XML for the Evritra.Account
 * contract and checks each answer. Send returns the text of the response's Data element, or null
 * when there is none, so Assert.Null marks a command that was refused. State such as the token,
 * profile and secret carries over between the Send calls within one test.
 */
using System;
using System.Security;
using System.Xml.Linq;
using Evritra.Modern.Plugins.IxtaTix;
using Xunit;

public class PluginEntryTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test starts signed out with single
    /// sign-on enabled.
    /// </summary>
    private readonly PluginEntry _plugin = new PluginEntry();

    private string Send(string command, string parameter = "")
    {
        string response = null;
        // Escape turns markup in the parameter into text, so a value like a UserProfile element
        // arrives as the Parameter's string; the answer is taken from the callback, not from the
        // return value.
        _plugin.HandleAppRequest($"<ContractRequest><Name>Evritra.Account</Name><Command><Name>{command}</Name><Parameter>{SecurityElement.Escape(parameter)}</Parameter></Command></ContractRequest>", r => (response = r) != null, null);
        return (string)XElement.Parse(response).Element("Data");
    }

    [Fact]
    public void CapabilityTellsSingleSignOnAndSignIn()
    {
        Assert.Equal("<Capability><SSOEnabled>true</SSOEnabled><SignedIn>false</SignedIn></Capability>", Send("Get-Capability"));
        Assert.Equal("False", Send("Set-EnableSSO", "false"));
        // bool.Parse rejects "no", so this is refused and the earlier false stays, as the next
        // capability check shows.
        Assert.Null(Send("Set-EnableSSO", "no"));
        Send("Get-Token", "al");
        Assert.Equal("<Capability><SSOEnabled>false</SSOEnabled><SignedIn>true</SignedIn></Capability>", Send("Get-Capability"));
    }

    [Fact]
    public void TokenComesFromSignInThenSilentlyWhileSingleSignOnIsEnabled()
    {
        // The default empty parameter fails the user-name check; the silent request then fails
        // because nobody is signed in.
        Assert.Null(Send("Get-Token"));
        Assert.Null(Send("Get-TokenSilently"));
        var token = Send("Get-Token", "al");
        Assert.NotEmpty(token);
        Assert.Equal(token, Send("Get-TokenSilently"));
        Send("Set-EnableSSO", "false");
        Assert.Null(Send("Get-TokenSilently"));
    }

    [Fact]
    public void ProfileIsTheSignedInUsersAndMergesFields()
    {
        Send("Get-Token", "al");
        foreach (var field in new[] { "Tel", "Address", "Appdata", "Email" })
        {
            Send($"Set-{field}UserProfile", "1");
        }
        var profile = "<UserProfile><UserName>al</UserName><Tel>2</Tel><Address>1</Address><Appdata>1</Appdata><Email>1</Email><Fax>3</Fax></UserProfile>";
        // Tel, set to 1 above, becomes 2 in place and the new Fax is appended after Email; the
        // same user signing in again keeps this profile, while another user gets a fresh one.
        Assert.Equal(profile, Send("Set-UserProfile", "<UserProfile><Tel>2</Tel><Fax>3</Fax></UserProfile>"));
        Send("Get-Token", "al");
        Assert.Equal(profile, Send("Get-UserProfile"));
        Send("Get-Token", "bo");
        Assert.Equal("<UserProfile><UserName>bo</UserName></UserProfile>", Send("Get-UserProfile"));
    }

    [Fact]
    public void SignOutAndClearCredentialsForgetTheToken()
    {
        Send("Get-Token", "al");
        Send("Set-UserSecret", "s");
        Assert.Equal("True", Send("Get-TokenExists"));
        Assert.Equal("True", Send("Set-SignOut"));
        Assert.Equal("False", Send("Get-TokenExists"));
        // Signing out keeps the secret, but reading it needs a sign-in.
        Assert.Null(Send("Get-UserSecret"));
        Send("Get-Token", "al");
        Send("Set-TelUserProfile", "1");
        Assert.Equal("True", Send("Clear-Credentials"));
        Assert.Equal("False", Send("Get-TokenExists"));
        Assert.Null(Send("Get-UserSecret"));
        Send("Get-Token", "al");
        // Cleared credentials leave no profile, so the next sign-in starts one with only UserName.
        Assert.Equal("<UserProfile><UserName>al</UserName></UserProfile>", Send("Get-UserProfile"));
    }

    [Fact]
    public void UserSecretIsGeneratedOrSetThenKept()
    {
        Send("Get-Token", "al");
        var secret = Send("Generate-UserSecret");
        Assert.Equal(32, Convert.FromBase64String(secret).Length);
        Assert.Equal(secret, Send("Get-UserSecret"));
        Assert.Null(Send("Set-UserSecret"));
        Assert.Equal("s", Send("Set-UserSecret", "s"));
        Send("Get-Token", "bo");
        Assert.Null(Send("Get-UserSecret"));
    }

    [Fact]
    public void LastLoginTimeIsTheLastSignInInUtc()
    {
        Assert.Null(Send("Get-LastLoginTime"));
        var before = DateTime.UtcNow;
        Send("Get-Token", "al");
        var time = Send("Get-LastLoginTime");
        Assert.EndsWith("Z", time);
        // The "o" text of a UTC time ends in Z; DateTime.Parse turns it into local time, so
        // ToUniversalTime is needed before comparing it with UtcNow.
        Assert.InRange(DateTime.Parse(time).ToUniversalTime(), before, DateTime.UtcNow);
    }

    [Fact]
    public void UnmappedOrMalformedRequestsGetAnError()
    {
        Assert.Null(Send("No"));
        Assert.StartsWith("<ContractResponse><Error>", _plugin.HandleAppRequest("x", null, null));
        Assert.Null(_plugin.HandleEvent("<Event/>"));
    }
}
