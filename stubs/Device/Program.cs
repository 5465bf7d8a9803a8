// Stand-in for the Android device: boots the app as MainApplication does and lets a user drive it
// from standard input, one command a line (tap, type, menu, yes, no, wait, quit).
using evdeVo;

var device = new DeviceHost();
Console.Write(device.Start());
string? line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.Write(device.Run(line));
}
