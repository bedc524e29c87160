// The host's part: lays out the kiosk's scenes (Scenes.cs), loads the home scene, runs it for the
// seconds given (5 by default) and prints the texts that are shown.
using System;
using System.Linq;
using UnityStandIn;

Scenes.Register();
EngineHost.Reset();
EngineHost.LoadScene(0);
EngineHost.Run(args.Length > 0 ? double.Parse(args[0]) : 5);
foreach (var line in Scenes.ShownTexts()) Console.WriteLine(line);
