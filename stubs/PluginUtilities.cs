// Stand-in for the host's plug-in utilities: the plug-in interface, the command mapper and the request wrapper.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Evritra.Modern.ImController.PluginUtilities
{
    /// <summary>
    /// What the host calls on a plug-in
    /// </summary>
    public interface IPlugin
    {
        string HandleEvent(string eventXml);

        string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent);
    }

    /// <summary>
    /// Maps a contract's command to the handler that answers it
    /// </summary>
    public class CommandMapper
    {
        internal readonly Dictionary<(string, string), Func<string, Task<string>>> Handlers = new();

        public void RegisterRequestCommandHandler(string contractName, string commandName, Func<string, Task<string>> handler) =>
            Handlers[(contractName, commandName)] = handler;
    }

    /// <summary>
    /// Answers a contract request with its mapped handler's data or error
    /// </summary>
    public class PluginEntryWrapper
    {
        private readonly CommandMapper _commandMapper;

        public PluginEntryWrapper(CommandMapper commandMapper) => _commandMapper = commandMapper;

        public string HandleEvent(string eventXml) => null;

        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            XElement answer;
            try
            {
                var request = XElement.Parse(contractRequestXml);
                var command = request.Element("Command");
                var key = ((string)request.Element("Name"), (string)command?.Element("Name"));
                if (!_commandMapper.Handlers.TryGetValue(key, out var handler))
                {
                    throw new InvalidOperationException($"Command {key} is not mapped");
                }
                answer = new XElement("Data", handler((string)command.Element("Parameter")).GetAwaiter().GetResult());
            }
            catch (Exception e)
            {
                answer = new XElement("Error", e.Message);
            }
            return new XElement("ContractResponse", answer).ToString(SaveOptions.DisableFormatting);
        }
    }
}
