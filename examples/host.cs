#:project ../src/PluginMtm/Plugins/IxtaTix/IxtaTix.csproj
// The host's part: sends the plug-in each request line read from standard input.
using Evritra.Modern.ImController.PluginUtilities;
using Evritra.Modern.Plugins.IxtaTix;

// Each request is one line of standard input; no cancel handle is passed.
IPlugin plugin = new PluginEntry();
string? line;
while ((line = Console.ReadLine()) != null)
{
    plugin.HandleAppRequest(line, response => { Console.WriteLine(response); return true; }, null);
}
