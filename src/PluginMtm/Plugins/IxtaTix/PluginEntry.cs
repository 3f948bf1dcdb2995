/*
 * Acts as the plugin's entry point for one account contract, connecting the host's event and
 * request calls to a table of command handlers. The constructor turns on logging, creates a
 * responder that holds the handler methods, and creates a mapper. It registers seventeen responder
 * methods on that mapper, each under the same contract name with its own command name, and builds
 * a wrapper around the mapper. HandleEvent and HandleAppRequest only log and forward the XML to
 * the wrapper. HandleAppRequest then also pushes any non-empty result through the caller's
 * response callback before returning it.
 */
using System;
using System.Threading;
using Evritra.Modern.Contracts.EvritraAccount;
using Evritra.Modern.ImController.PluginUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities;

namespace Evritra.Modern.Plugins.IxtaTix
{
    /// <summary>
    /// Plugin entry for the account contract
    /// </summary>
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Request Responder
        /// </summary>
        private readonly RequestResponder _requestResponder;

        /// <summary>
        /// Command Mapper
        /// </summary>
        private readonly CommandMapper _commandMapper;

        /// <summary>
        /// Plugin Entry Wrapper
        /// </summary>
        private readonly PluginEntryWrapper _pluginEntryWrapper;

        /// <summary>
        /// PluginEntry
        /// </summary>
        public PluginEntry()
        {
            // Logger is configured statically, so this setup runs again each time a PluginEntry is
            // built and applies to every later Logger.Log call. It comes before the first log line
            // in this constructor.
            Logger.Setup(
                new Logger.Configuration
                {
                    IsEnabled = true,
                    LogIdentifier = "Plugins.IxtaTix"
                });
            // Verbose trace that marks construction of the plugin entry.
            Logger.Log(Logger.LogSeverity.Verbose, "Plugins.IxtaTix PluginEntry()...");

            // The responder supplies every handler registered below, so it must exist before any
            // registration call.
            _requestResponder = new RequestResponder();
            // Each registration below pairs the contract name with a command name, so two handlers
            // for the same contract differ only by command name.
            _commandMapper = new CommandMapper();
            // The wrapper gets the mapper that the registrations below are made on. It is built
            // before those registrations, so it should not dispatch a request until the
            // constructor has finished.
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);

            //register function for get capability
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGetCapability,
                _requestResponder.GetCapabilityAsync);

            //register function for get token silently
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGetTokenSilently,
                _requestResponder.GetTokenSilentlyAsync);

            //register function for get token
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGetToken,
                _requestResponder.GetTokenAsync);

            //register function for set enable(disable) sso
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetEnableSSO,
                _requestResponder.SetEnableSSOAsync);

            //register function for get UserProfile
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGetUserProfile,
                _requestResponder.GetUserProfileAsync);

            //register function for SetSignOut
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetSignOut,
                _requestResponder.SetSignOutAsync);

            //register function for ClearCredentials
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameClearCredentials,
                _requestResponder.ClearCredentialsAsync);

            //register function for check if a token exist
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameTokenExists,
                _requestResponder.CheckTokenIsExist);

            //register function for GenerateUserSecret
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGenerateUserSecret,
                _requestResponder.GenerateUserSecretAsync);

            //register function for GetUserSecret
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGetUserSecret,
                _requestResponder.GetUserSecretAsync);

            //register function for SetUserSecret
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetUserSecret,
                _requestResponder.SetUserSecretAsync);

            //register function for SetAccountProfile
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetUserProfile,
                _requestResponder.SetUserProfileAsync);

            //register function for SetTelProfile
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetTelUserProfile,
                _requestResponder.SetUserTelProfileAsync);
            //register function for SetAddressProfile
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetAddressUserProfile,
                _requestResponder.SetUserAddressProfileAsync);
            //register function for SetAppdataProfile
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetAppdataUserProfile,
                _requestResponder.SetUserAppdataProfileAsync);
            //register function for SetEmailProfile
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameSetEmailUserProfile,
                _requestResponder.SetUserEmailProfileAsync);
            //register function for Getlast login time
            _commandMapper.RegisterRequestCommandHandler(
                ContractConstants.Get.ContractName,
                ContractConstants.Get.CommandNameGetlastLoginTime,
                _requestResponder.GetLastLoginTimeAsync);
        }

        /// <summary>
        /// Handle event
        /// </summary>
        /// <param name="eventXml">Parameters</param>
        /// <returns>Result</returns>
        public string HandleEvent(string eventXml)
        {
            // Logs the full event XML, unlike HandleAppRequest, which logs only lengths.
            Logger.Log(Logger.LogSeverity.Verbose, "HandleEvent received event with parameter:\n{0}", eventXml);
            // Dispatch and parsing are left to the wrapper, and this method adds only logging
            // around them.
            string retVal = _pluginEntryWrapper.HandleEvent(eventXml);

            // The full return value is logged as well, so anything the wrapper returns for an
            // event ends up in the verbose log.
            Logger.Log(Logger.LogSeverity.Verbose, "HandleEvent return value::\n{0}", retVal);
            // The wrapper's result is returned unchanged, including null.
            return retVal;
        }

        /// <summary>
        /// Handle app request
        /// </summary>
        /// <param name="contractRequestXml">Request xml for the contract request</param>
        /// <param name="responseFunction">Response function for the contract request</param>
        /// <param name="cancelEvent">Event to cancel a request</param>
        /// <returns>Result</returns>
        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            // Only the length is logged, and a null request counts as 0, so request bodies never
            // reach the log. For example, a 250-character request logs 250.
            Logger.Log(Logger.LogSeverity.Verbose, "HandleRequest received xml of length {0}", contractRequestXml == null ? 0 : contractRequestXml.Length);
            // The callback and cancel handle are passed to the wrapper as well, so handlers may
            // reply through responseFunction before this call returns.
            string retVal = _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
            // If there is no callback, or the result is null or empty, the callback is skipped and
            // the result is only returned.
            if (responseFunction != null && !string.IsNullOrEmpty(retVal))
            {
                // The same result is sent through the callback and also returned, so a host that
                // uses both receives it twice. The callback's bool return value is ignored.
                responseFunction(retVal);
            }

            // As with the request, only the result's length is logged, and a null result counts as
            // 0.
            Logger.Log(Logger.LogSeverity.Verbose, "HandleRequest return value of length {0}", retVal == null ? 0 : retVal.Length);
            // The result is returned whether or not it was already delivered through the callback.
            return retVal;
        }
    }
}
