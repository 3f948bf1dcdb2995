/*
 * Keeps one account's state in private fields and answers the account commands from them; each
 * public method takes the request's parameter string and either returns an already-completed task
 * or throws. Only GetTokenAsync gives the token a value, and it always leaves a profile behind, so
 * a held token comes with a non-null profile. Silent-token, profile and secret reads and all
 * profile writes go through SignedIn, so they fail while signed out.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evritra.Modern.Utilities;

namespace Evritra.Modern.Plugins.IxtaTix
{
    /// <summary>
    /// Answers the account contract's commands and keeps the account state
    /// </summary>
    public class RequestResponder
    {
        /// <summary>
        /// Null means signed out; the capability, token-exists and SignedIn checks all test it.
        /// </summary>
        private string _token;
        private XElement _userProfile;
        private string _userSecret;
        private bool _ssoEnabled = true;
        /// <summary>
        /// Null until the first sign-in; signing out and clearing credentials leave it as it is.
        /// </summary>
        private DateTime? _lastLoginTime;

        public Task<string> GetCapabilityAsync(string parameter) =>
            Task.FromResult(new XElement("Capability", new XElement("SSOEnabled", _ssoEnabled), new XElement("SignedIn", _token != null)).ToString(SaveOptions.DisableFormatting));

        /// <summary>
        /// The throw expression runs before Task.FromResult, so with single sign-on off the call
        /// throws instead of returning a faulted task.
        /// </summary>
        public Task<string> GetTokenSilentlyAsync(string parameter) =>
            Task.FromResult(_ssoEnabled ? SignedIn(_token) : throw new InvalidOperationException("Single sign-on is disabled"));

        public Task<string> GetTokenAsync(string parameter)
        {
            var userName = NotEmpty(parameter, "user name");
            _token = SignInService.SignIn(userName);
            _lastLoginTime = DateTime.UtcNow;
            // A missing element casts to null, so a first sign-in or a different user name gets a
            // fresh profile holding only UserName and drops the secret; signing in again with the
            // same name keeps both.
            if ((string)_userProfile?.Element("UserName") != userName)
            {
                _userProfile = new XElement("UserProfile", new XElement("UserName", userName));
                _userSecret = null;
            }
            return Task.FromResult(_token);
        }

        public Task<string> SetEnableSSOAsync(string parameter)
        {
            // bool.Parse accepts "true" or "false" in any case; "no" throws before the assignment,
            // so the setting stays as it was.
            _ssoEnabled = bool.Parse(parameter);
            return Task.FromResult(_ssoEnabled.ToString());
        }

        public Task<string> GetUserProfileAsync(string parameter) =>
            Task.FromResult(SignedIn(_userProfile).ToString(SaveOptions.DisableFormatting));

        public Task<string> SetSignOutAsync(string parameter)
        {
            _token = null;
            return Task.FromResult(bool.TrueString);
        }

        public Task<string> ClearCredentialsAsync(string parameter)
        {
            _userSecret = null;
            _userProfile = null;
            return SetSignOutAsync(parameter);
        }

        public Task<string> CheckTokenIsExist(string parameter) => Task.FromResult((_token != null).ToString());

        /// <summary>
        /// 32 random bytes become a 44-character Base64 string, which SetUserSecretAsync both
        /// stores and returns.
        /// </summary>
        public Task<string> GenerateUserSecretAsync(string parameter) =>
            SetUserSecretAsync(Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));

        /// <summary>
        /// Fails when nobody is signed in, and also when a signed-in user has no secret, as after a
        /// different user signs in.
        /// </summary>
        public Task<string> GetUserSecretAsync(string parameter) =>
            Task.FromResult(SignedIn(_userSecret) ?? throw new InvalidOperationException("No user secret is kept"));

        public Task<string> SetUserSecretAsync(string parameter) => Task.FromResult(_userSecret = NotEmpty(parameter, "user secret"));

        public Task<string> SetUserProfileAsync(string parameter) => MergeUserProfile(XElement.Parse(parameter).Elements());

        public Task<string> SetUserTelProfileAsync(string parameter) => MergeUserProfile(new XElement("Tel", parameter));

        public Task<string> SetUserAddressProfileAsync(string parameter) => MergeUserProfile(new XElement("Address", parameter));

        public Task<string> SetUserAppdataProfileAsync(string parameter) => MergeUserProfile(new XElement("Appdata", parameter));

        public Task<string> SetUserEmailProfileAsync(string parameter) => MergeUserProfile(new XElement("Email", parameter));

        public Task<string> GetLastLoginTimeAsync(string parameter) =>
            Task.FromResult(_lastLoginTime?.ToString("o") ?? throw new InvalidOperationException("Nobody has signed in yet"));

        /// <summary>
        /// The value while a user is signed in, else throws
        /// </summary>
        private T SignedIn<T>(T value) => _token != null ? value : throw new InvalidOperationException("Nobody is signed in");

        private static string NotEmpty(string value, string name) =>
            string.IsNullOrEmpty(value) ? throw new ArgumentException($"The {name} is empty") : value;

        /// <summary>
        /// SetElementValue overwrites the first child with the field's name or appends a new one at
        /// the end, so merging Tel=2 and Fax=3 into a profile with Tel=1 changes Tel in place and
        /// adds Fax last.
        /// </summary>
        private Task<string> MergeUserProfile(params IEnumerable<XElement> fields)
        {
            var profile = SignedIn(_userProfile);
            foreach (var field in fields)
            {
                profile.SetElementValue(field.Name, field.Value);
            }
            return GetUserProfileAsync(null);
        }
    }
}
