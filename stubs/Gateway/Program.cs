// Stand-in for the inverter gateway server (which commands the inverters and cannot be had here).
// Usage: dotnet run --project stubs/Gateway -- PORT FILE
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        GatewayServer server = new GatewayServer(int.Parse(args[0]), args[1], Console.Out);
        server.Start();
        Console.WriteLine("listening on 127.0.0.1:" + server.Port);
        Thread.Sleep(Timeout.Infinite);
    }
}
