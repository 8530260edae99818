// The namespaces the app's files take for granted, as MAUI's project template imports them.
global using System;
global using System.Collections.Generic;
global using System.Threading.Tasks;
global using Microsoft.Maui;
global using Microsoft.Maui.Controls;
global using Microsoft.Maui.Controls.Hosting;
global using Microsoft.Maui.Hosting;
