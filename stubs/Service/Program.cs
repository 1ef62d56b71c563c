// Stand-in for the housing cooperative's REST service and web portal: starts them on 127.0.0.1 at
// the port given as the first argument, to be used as the app's HTTP proxy, until the process ends.
using CyreTo.MobileApp.mEBOK.Stubs.Service;

var lSerwis = new ServiceStandIn();
var lPort = lSerwis.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
Console.WriteLine($"Service stand-in: http_proxy=http://127.0.0.1:{lPort}");
await lSerwis.CzekajNaKoniecAsync();
