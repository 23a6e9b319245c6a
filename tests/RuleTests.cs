/*
 * Tests the rules other code depends on: quarter-hour rounding of times, the byte layout of a
 * serialized request header, a timeout started from inside another timeout's callback, and a
 * colour ramp over a 0 to 1 input. The tests share no state except the TimeOutManager singleton.
 */
using System;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, related cases grouped.</summary>
public class RuleTests
{
    [Fact]
    public void CeilingRoundsUpAndRoundHalvesUp()
    {
        var quarter = TimeSpan.FromMinutes(15);
        Assert.Equal(new DateTime(2026, 1, 1, 10, 15, 0), Utils.Ceiling(new DateTime(2026, 1, 1, 10, 7, 0), quarter));
        // A time already on a quarter boundary stays unchanged.
        Assert.Equal(new DateTime(2026, 1, 1, 10, 15, 0), Utils.Ceiling(new DateTime(2026, 1, 1, 10, 15, 0), quarter));
        Assert.Equal(new DateTime(2026, 1, 1, 10, 0, 0), Utils.Round(new DateTime(2026, 1, 1, 10, 7, 0), quarter));
        // 10:07:30 is exactly halfway through the quarter, and the half rounds up.
        Assert.Equal(new DateTime(2026, 1, 1, 10, 15, 0), Utils.Round(new DateTime(2026, 1, 1, 10, 7, 30), quarter));
    }

    [Fact]
    public void RequestHeaderIs103BytesWithFieldsAtTheirOffsets()
    {
        var header = new Struct._message_request_header { msg_id = 6, msg_num = 0x0102, str1 = "2026-12-13 10:00:00", str2 = new string('x', 60) };
        byte[] bytes = Utils.GetBytesFromStruct(header);
        Assert.Equal(103, bytes.Length);
        Assert.Equal(6, bytes[0]);
        // The two-byte msg_num is stored low byte first.
        Assert.Equal(0x02, bytes[1]);
        Assert.Equal(0x01, bytes[2]);
        Assert.Equal("2026-12-13 10:00:00", Encoding.ASCII.GetString(bytes, 3, 19));
        // Layout: 1 + 2 + 50 + 50 = 103 bytes, so str1 starts at offset 3 and str2 at offset 53.
        Assert.Equal(0, bytes[3 + 19]);
        // 50 bytes each: at most 49 characters and the terminating null.
        Assert.Equal(new string('x', 49), Encoding.ASCII.GetString(bytes, 53, 49));
        // The 60-character string is cut, leaving the null in the last byte.
        Assert.Equal(0, bytes[102]);
    }

    [Fact]
    public void ATimeOutStartedAsAnotherEndsStillFires()
    {
        var fired = new System.Threading.ManualResetEventSlim();
        TimeOutManager.GetInstance().StartTimeOut(1, () => TimeOutManager.GetInstance().StartTimeOut(1, fired.Set));
        // If the nested timeout never fires, the wait gives up after 5000 ms and the test fails
        // rather than hanging.
        Assert.True(fired.Wait(5000));
    }

    [Fact]
    public void RainbowWalksTheHueAndClamps()
    {
        Assert.Equal(new Color(1, 0, 0), SettingRow.Rainbow(0f));
        Assert.Equal(new Color(0.5f, 1, 0), SettingRow.Rainbow(0.25f));
        Assert.Equal(new Color(0, 1, 1), SettingRow.Rainbow(0.5f));
        Assert.Equal(new Color(0.5f, 0, 1), SettingRow.Rainbow(0.75f));
        Assert.Equal(new Color(1, 0, 0), SettingRow.Rainbow(1f));
        // An input of 3 gives the same red as an input of 1.
        Assert.Equal(new Color(1, 0, 0), SettingRow.Rainbow(3f));
    }
}
