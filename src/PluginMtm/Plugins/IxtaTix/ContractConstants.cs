/*
 * Names the account contract and its commands as plain strings read through one shared instance;
 * the values are the command names the tests send inside a ContractRequest for "Evritra.Account".
 */
namespace Evritra.Modern.Contracts.EvritraAccount
{
    /// <summary>
    /// Names of the account contract and of its commands
    /// </summary>
    public class ContractConstants
    {
        /// <summary>
        /// Created once when the type initialises; the properties hold no state, so every read
        /// returns the same literal.
        /// </summary>
        public static ContractConstants Get { get; } = new ContractConstants();

        public string ContractName => "Evritra.Account";
        public string CommandNameGetCapability => "Get-Capability";
        public string CommandNameGetTokenSilently => "Get-TokenSilently";
        public string CommandNameGetToken => "Get-Token";
        public string CommandNameSetEnableSSO => "Set-EnableSSO";
        public string CommandNameGetUserProfile => "Get-UserProfile";
        public string CommandNameSetSignOut => "Set-SignOut";
        public string CommandNameClearCredentials => "Clear-Credentials";
        /// <summary>
        /// The property name drops the "Get" prefix, but its value is "Get-TokenExists", and
        /// requests must use the value.
        /// </summary>
        public string CommandNameTokenExists => "Get-TokenExists";
        public string CommandNameGenerateUserSecret => "Generate-UserSecret";
        public string CommandNameGetUserSecret => "Get-UserSecret";
        public string CommandNameSetUserSecret => "Set-UserSecret";
        public string CommandNameSetUserProfile => "Set-UserProfile";
        public string CommandNameSetTelUserProfile => "Set-TelUserProfile";
        public string CommandNameSetAddressUserProfile => "Set-AddressUserProfile";
        public string CommandNameSetAppdataUserProfile => "Set-AppdataUserProfile";
        public string CommandNameSetEmailUserProfile => "Set-EmailUserProfile";
        /// <summary>
        /// The lowercase "l" is only in the property name; the command string is
        /// "Get-LastLoginTime".
        /// </summary>
        public string CommandNameGetlastLoginTime => "Get-LastLoginTime";
    }
}
