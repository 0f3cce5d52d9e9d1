/*
 * Entry point that installs the assembly resolver, then either runs MCP stdio mode, blocking until
 * it finishes, or starts the WPF application on this STA thread.
 */
using System;
using System.Runtime;
using System.Windows;
using QualaFen.Views;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Set up before anything else, so later assembly loads can go through the resolver.
        AssemblyResolver.Initialize(null);
        AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.ResolveAssembly;

        if (McpLauncher.IsMcpStdioMode(args))
        {
            McpLauncher
                .RunAsync(args)
                .GetAwaiter()
                .GetResult();
        }
        else
        {
            Run();
        }
    }

    static void Run()
    {
        EntryApplication application = new EntryApplication();
        application.InitializeComponent();
        application.Run();
    }
}
