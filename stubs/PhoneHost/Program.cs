/*
 * Stand-in for the phone: starts SelfTimer.App as the phone does and reads the user's actions from
 * standard input, one a line, while time runs: shutter, half, release, click NAME, tap TEXT, back,
 * wait SECONDS, screen. The dispatcher's clock moves with real time. End of input closes the app.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using WindowsPhone;

Phone.Output = Console.WriteLine;
var commands = new BlockingCollection<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) commands.Add(line.Trim());
    commands.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
TimeSpan moved = TimeSpan.Zero, waitUntil = TimeSpan.Zero;
try
{
    Phone.Launch(typeof(SelfTimer.App).Assembly);
    while (true)
    {
        TimeSpan now = clock.Elapsed;
        Phone.Advance(now - moved);
        moved = now;
        if (clock.Elapsed < waitUntil)
            Thread.Sleep(10);
        else if (commands.TryTake(out string command, 10))
        {
            if (command.StartsWith("wait "))
                waitUntil = clock.Elapsed + TimeSpan.FromSeconds(double.Parse(command.Substring(5), CultureInfo.InvariantCulture));
            else if (command.Length > 0 && !Phone.Do(command))
                return 0;
        }
        else if (commands.IsCompleted)
            break;
    }
    Phone.Close();
    return 0;
}
catch (Exception e)
{
    Console.WriteLine("The app ended: " + e);
    return 1;
}
