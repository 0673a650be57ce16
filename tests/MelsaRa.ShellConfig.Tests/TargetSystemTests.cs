/*
 * Tests MountedDevice.Match, which pairs the target system's drive-letter entries with local
 * volumes that hold the same record bytes.
 */
using System.Text;
using static MelsaRa.ShellConfig.Lib.TargetSystem;

namespace MelsaRa.ShellConfig.Tests;

public class TargetSystemTests
{
    [Fact]
    public void DriveLettersMapToTheLocalVolumeWithTheSameRecord()
    {
        // There are three record kinds: a twelve-byte disk record, "DMIO:ID:" followed by a GUID,
        // and a Unicode device path, which is expected to be typed cdrom.
        var mbr = new byte[] { 1, 2, 3, 4, 0, 0, 16, 0, 0, 0, 0, 0 };
        var gpt = Encoding.ASCII.GetBytes("DMIO:ID:").Concat(Guid.NewGuid().ToByteArray()).ToArray();
        var dvd = Encoding.Unicode.GetBytes(@"\??\SCSI#CdRom&Ven_HL-DT-ST&Prod_DVD+-RW_GU90N#4&2f2c1b5&0&010000#{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}");
        // It has the same shape as mbr but different bytes, so E: finds no local volume and is
        // left out.
        var elsewhere = new byte[] { 9, 9, 9, 9, 0, 0, 16, 0, 0, 0, 0, 0 };
        var target = new[]
        {
            (@"\DosDevices\C:", mbr),
            (@"\DosDevices\D:", dvd),
            (@"\DosDevices\E:", elsewhere),
            (@"\??\Volume{0c6f0f4a-0000-0000-0000-100000000000}", mbr),
            (@"\DosDevices\F:", gpt),
        };
        var local = new[]
        {
            (@"\DosDevices\X:", gpt),
            (@"\??\Volume{11111111-1111-1111-1111-111111111111}", mbr),
            (@"\??\Volume{22222222-2222-2222-2222-222222222222}", dvd),
            (@"\??\Volume{33333333-3333-3333-3333-333333333333}", gpt),
        };

        var devices = MountedDevice.Match(target, local).ToList();

        Assert.Equal(new[] { "C:", "D:", "F:" }, devices.Select(q => q.MountPoint));
        Assert.Equal(new[] { MountedDevice.DeviceType.disk, MountedDevice.DeviceType.cdrom, MountedDevice.DeviceType.disk }, devices.Select(q => q.Type));
        // The \??\ prefix becomes \\?\ and each path ends in a backslash; the results follow the
        // target's order.
        Assert.Equal(new[] { @"\\?\Volume{11111111-1111-1111-1111-111111111111}\", @"\\?\Volume{22222222-2222-2222-2222-222222222222}\", @"\\?\Volume{33333333-3333-3333-3333-333333333333}\" }, devices.Select(q => q.VolumePath));
    }
}
