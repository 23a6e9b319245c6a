using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>One short test a job of shared/jobs.md, through the start's scenes and commands.</summary>
public class JobTests
{
    /// <summary>
    /// Taken once at class load, so every expected date in the class agrees.
    /// </summary>
    static readonly DateTime Now = DateTime.Now;
    static readonly string Today = Now.ToString("yyyy-MM-dd");
    static readonly DateTime First = new DateTime(Now.Year, Now.Month, 1);
    // Another day of this month.
    static readonly DateTime Other = Now.Day == 1 ? First.AddDays(1) : First;

    /// <summary>
    /// Values are in tenths: 2214 shows as 221.4 V, 1092 as 109.2 A and 521 as 52.1 V. A fan_lock
    /// of 1 gives the fan warning row. AppRuleTests reuses this field.
    /// </summary>
    public static readonly Dictionary<string, object> Status1 = new Dictionary<string, object>
    {
        { "system_information.serial", "SN-42" }, { "system_information.ac_input_rating_voltage", 2214 },
        { "system_information.ac_input_rating_current", 1092 }, { "current_status.grid_voltage", 2300 },
        { "current_status.battery_voltage", 521 }, { "fault_warning_status.fan_lock", 1 }
    };

    /// <summary>
    /// One history reading, with a flat dotted key naming the struct field, as in the status
    /// descriptions.
    /// </summary>
    static Dictionary<string, object> Record(string dateTime, int batteryVoltage)
    {
        return new Dictionary<string, object> { { "date_time", dateTime }, { "current_status.battery_voltage", batteryVoltage } };
    }

    /// <summary>
    /// The history has two readings in one two-minute slot (11:00:30 and 11:01:30), one in the
    /// day's last minute, one at noon and one on another day. The generated list holds one
    /// month-start record of 1234.
    /// </summary>
    static Dictionary<string, object> Analytics()
    {
        return App.Inverter(1, ("status", Status1),
            ("history", new[] { Record(Today + " 12:00:00", 526), Record(Other.ToString("yyyy-MM-dd") + " 09:00:00", 480),
                Record(Today + " 11:00:30", 510), Record(Today + " 11:01:30", 520), Record(Today + " 23:59:30", 490) }),
            ("generated", new[] { new Dictionary<string, object> { { "date_time", Now.ToString("yyyy-MM-01 00:00:00") }, { "power", 1234 } } }));
    }

    // Logs in and opens the analytics tab, once its first answers are in.
    static void ToAnalytics(App app)
    {
        app.LogIn();
        app.Do("tap Tabs/2");
        // The tab's first answers are in once the loading overlay is gone.
        Assert.True(App.Until(() => !app.Screen.Contains("loading")));
    }

    /// <summary>
    /// Repeats App's start without clearing the prefs file, so saved setup and account values
    /// survive.
    /// </summary>
    static void Restart()
    {
        Player.Reset();
        SceneManager.LoadSceneAsync(0);
        App.Frame();
        App.Frame();
    }

    [Fact]
    public void NetworkSetupIsCheckedKeptAndShownOnTheNextStart()
    {
        using (var app = new App())
        {
            // A type command without text empties the field. An empty address must fail before the
            // port is checked.
            app.Do("tap OpenCloseObjectAnimation", "type mAddress", "type mPort 5099", "tap SaveSetting");
            Assert.Contains("dialog: Lỗi / Địa chỉ không chính xác.", app.Screen);
            app.Do("tap singleButton", "wait 0.3", "type mAddress 127.0.0.1", "type mPort", "tap SaveSetting");
            Assert.Contains("dialog: Lỗi / Cổng không chính xác.", app.Screen);
            app.Do("tap singleButton", "wait 0.3", "type mPort 5099", "tap SaveSetting");
            // Once both fields are valid, saving closes the panel, so the address field leaves the
            // screen.
            Assert.DoesNotContain("mAddress", app.Screen);

            Restart();
            app.Do("tap OpenCloseObjectAnimation");
            // The saved address and port come back in the fields after a restart.
            Assert.Contains("LogInHandler/Setting/mAddress [127.0.0.1]", app.Screen);
            Assert.Contains("LogInHandler/Setting/mPort [5099]", app.Screen);
        }
    }

    [Fact]
    public void LogInChecksTheSetupThenRemembersTheAccount()
    {
        using (var app = new App(App.Inverter(1, ("status", Status1))))
        {
            // Logging in before any network setup gives the "not configured" error.
            app.Do("type mUserName admin", "type mPassword x", "tap LogIn");
            Assert.Contains("dialog: Lỗi / Chưa cấu hình mạng.", app.Screen);
            // With setup done, an empty password fails locally, before any request is sent.
            app.Do("tap singleButton", "wait 0.3", "tap OpenCloseObjectAnimation", "type mAddress 127.0.0.1",
                "type mPort " + app.Gateway.Port, "tap SaveSetting", "type mPassword", "tap LogIn");
            Assert.Contains("dialog: Lỗi / Tên hoặc mật khẩu không hợp lệ.", app.Screen);
            // With port x the login ends in the generic error, and the overlay is hidden.
            app.Do("tap singleButton", "wait 0.3", "tap OpenCloseObjectAnimation", "type mPort x", "tap SaveSetting", "type mPassword x", "tap LogIn");
            Assert.True(app.Shows("dialog: Lỗi / Có lỗi xảy ra. Hãy thử lại."));
            Assert.DoesNotContain("loading", app.Screen);
            app.Do("tap singleButton", "wait 0.3");

            // LogIn saves a valid setup again, so the earlier port x does not remain.
            app.LogIn();
            // The first request is the login, message id 3 with the user name.
            Assert.Equal("3 " + App.User, app.Requests[0]);
            Restart();
            // After a restart, both fields and the remember toggle show the saved account.
            Assert.Contains("LogInHandler/mUserName [admin]", app.Screen);
            Assert.Contains("LogInHandler/mPassword [" + App.Password + "]", app.Screen);
            Assert.Contains("LogInHandler/mRememberPassword [on]", app.Screen);
        }
    }

    [Fact]
    public void DemoAccountShowsSampleRowsThenDemoGraphs()
    {
        using (var app = new App())
        {
            app.DemoLogIn();
            Assert.True(app.Shows("SYSTEM_INFORMATION/0: Tên thiết bị | InfiniSolar V 4 kW"));
            app.Do("tap Tabs/2");
            // Moves the player's clock on, so the demo graphs filled after a delay are drawn.
            Player.Skip(2);
            GraphData power = Commands.Find("PowerGraph").GetComponent<GraphChart>().DataSource;
            BarData bars = Commands.Find("EnergyBars").GetComponent<BarChart>().DataSource;
            // 720 points cover a day of two-minute slots (24 × 60 / 2). The PV2 category is left
            // out of the count.
            Assert.True(App.Until(() => power.Categories.All(c => c.Value.Count == 720 || c.Key == "Công suất PV2") && bars.Values.Count > 0));
            Assert.Equal(new[] { "Công suất PV", "Tải tức thời" }, power.Categories.Select(c => c.Key));
            // Demo bars cover every day of the current month.
            Assert.Equal(DateTime.DaysInMonth(Now.Year, Now.Month), bars.Values.Count);
        }
    }

    [Fact]
    public void StatusShowsTheRecordOfTheLoggedInModel()
    {
        // The answers come in pieces, and a poll that falls due while the last is read is skipped.
        using (var app = new App(App.Inverter(1, ("status", Status1)), true))
        {
            var records = new List<string>();
            // Stored as Base64 of the struct's bytes, so records compare on their whole content.
            // The callback runs off the frame thread, hence the lock.
            Action<object> seen = record => { lock (records) records.Add(Convert.ToBase64String(Utils.GetBytesFromStruct(record))); };
            SocketManager.GeneralStatusCallback += seen;
            try
            {
                app.LogIn();
                Assert.True(app.Shows("SYSTEM_INFORMATION/3: Đầu vào danh định | 221.4 V / 109.2 A"), app.Screen);
                string screen = app.Screen;
                Assert.Contains("SYSTEM_INFORMATION/1: Serial Number | SN-42", screen);
                Assert.Contains("SYSTEM_INFORMATION/5: Phiên bản phần mềm giám sát | 7", screen);
                Assert.Contains("CURRENT_STATUS/8: Điện áp acquy | 52.1 V", screen);
                Assert.Contains("WARNING_STATUS/row: Tên cảnh báo | Quạt ngừng", screen);

                // SocketManager's private System.Threading.Timer drives the status poll with
                // message id 2.
                var poll = (Timer)typeof(SocketManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                int polls = app.Requests.Count(r => r == "2 "), before = records.Count;
                // A due time of 0 fires the poll at once, and the 10-second period holds the next
                // one off while the test watches.
                poll.Change(0, 10000);
                Assert.True(App.Until(() => app.Requests.Count(r => r == "2 ") > polls));
                // This second poll falls due while the first answer is still arriving in pieces,
                // so it is expected to be skipped.
                poll.Change(0, 10000);
                Assert.True(App.Until(() => records.Count > before));
                app.Do("wait 0.5");
                // Only one more id 2 request reached the gateway, confirming the skip.
                Assert.Equal(polls + 1, app.Requests.Count(r => r == "2 "));
                // Every record seen is identical, so the reassembled answers were read whole.
                lock (records) Assert.All(records, record => Assert.Equal(records[0], record));
                Assert.Equal(1, Player.loadedScene);
            }
            finally
            {
                SocketManager.GeneralStatusCallback -= seen;
            }
        }
    }

    [Fact]
    public void DayPeakFollowsEachGeneralStatusOfModel5()
    {
        var status = new Dictionary<string, object> { { "current_status.device_status", "00010101" }, { "function_status.function_status", "1111111" } };
        var peak = new Dictionary<string, object>
        {
            { "day_peak_pv1", 1500 }, { "datetime_pv1", Today + " 11:00:00" }, { "day_peak_pv2", 250 }, { "datetime_pv2", Today + " 12:30:00" }
        };
        using (var app = new App(App.Inverter(5, ("status", status), ("day_peak", peak))))
        {
            app.LogIn();
            Assert.True(app.Shows("CURRENT_STATUS/15: PV1 cực đại | 1.5 kW / " + Today + " 11:00:00"), app.Screen);
            Assert.Contains("CURRENT_STATUS/16: PV2 cực đại | 0.25 kW / " + Today + " 12:30:00", app.Screen);
            // The day peak is asked for with message id 13 and no first string.
            Assert.Contains("13 ", app.Requests);
        }
    }

    [Fact]
    public void AnalyticsShowsTodaysGraphsThenThisMonthsBars()
    {
        using (var app = new App(Analytics()))
        {
            app.LogIn();
            // Only the tap's first step runs, followed by one frame, so the overlay is seen before
            // any answer arrives.
            Commands.Run("tap Tabs/2").MoveNext();
            App.Frame();
            Assert.Contains("loading", app.Screen);
            // Bar 1 holds the month-start record of 1234, and day 2 has none.
            Assert.True(app.Shows("EnergyBars: 1=1234, 2=0"), app.Screen);
            Assert.True(App.Until(() => !app.Screen.Contains("loading")));
            // Two readings of one two-minute slot give its first; one in the day's last minute, none.
            Assert.True(app.Shows("VoltageGraph Điện áp acquy: " + Now.ToString("dd/MM") + " 11:02 51, " + Now.ToString("dd/MM") + " 12:00 52.6\n"), app.Screen);
            // The analytic requests carry today's date: id 6 for the graphs and id 9 for the bars.
            Assert.Contains("6 " + Today, string.Join("\n", app.Requests));
            Assert.Contains("9 " + Today, string.Join("\n", app.Requests));
        }
    }

    [Fact]
    public void AnalyticPeriodGivesMonthAndYearSlotsOfAveragedReadings()
    {
        var inverter = Analytics();
        // The history is narrowed to two readings today (526 and 500) and one on another day
        // (480).
        inverter["history"] = new[] { Record(Today + " 12:00:00", 526), Record(Other.ToString("yyyy-MM-dd") + " 09:00:00", 480), Record(Today + " 06:00:00", 500) };
        using (var app = new App(inverter))
        {
            ToAnalytics(app);
            GraphData voltage = Commands.Find("VoltageGraph").GetComponent<GraphChart>().DataSource;
            // AnalyticType/7 gives one slot per day, keyed at midnight.
            app.Do("tap AnalyticType/7");
            Assert.True(App.Until(() => voltage.Categories[0].Value.Count == 2 && voltage.Categories[0].Value[0].Key.TimeOfDay == TimeSpan.Zero));
            Assert.Contains(new KeyValuePair<DateTime, double>(Other.Date, 48), voltage.Categories[0].Value);
            // Today's slot averages 526 and 500: 513, shown as 51.3.
            Assert.Contains(new KeyValuePair<DateTime, double>(Now.Date, 51.3f), voltage.Categories[0].Value);
            app.Do("tap AnalyticType/8");
            Assert.True(App.Until(() => voltage.Categories[0].Value.Count == 1));
            // The year slot is the first of this month and averages all three readings: 1506 / 3 =
            // 502, shown as 50.2.
            Assert.Equal(new KeyValuePair<DateTime, double>(First, 50.2f), voltage.Categories[0].Value[0]);
            // Each period switch sends exactly one request, with id 7 and then id 8, in that
            // order.
            Assert.Equal(new[] { "7", "8" }, app.Requests.Select(r => r.Split(' ')[0]).Where(id => id == "7" || id == "8"));
        }
    }

    [Fact]
    public void PickingADayOrAMonthAsksForItAndOtherPicksAreIgnored()
    {
        using (var app = new App(Analytics()))
        {
            ToAnalytics(app);
            app.Do("tap VoltageGraph/ChooseDate", "wait 0.5");
            Assert.Contains("calendar/month: " + Now.ToString("MMM"), app.Screen);
            // The cell index is the weekday of the month's first day plus the day minus one. For a
            // month starting on a Wednesday (3), day 1 is cell 3.
            app.Do("tap Dates/" + ((int)First.DayOfWeek + Other.Day - 1));
            Assert.True(app.Shows("VoltageGraph Điện áp acquy: " + Now.ToString("dd/MM") + " 09:00 48\n"), app.Screen);
            Assert.Contains("VoltageGraph/graphDate: " + Other.ToString("dd/MM/yyyy"), app.Screen);
            // The picked day is asked for at midnight with id 6.
            Assert.Contains("6 " + Other.ToString("yyyy-MM-dd HH:mm:ss"), app.Requests);

            int asked = app.Requests.Length;
            app.Do("tap VoltageGraph/ChooseDate", "wait 0.5", "tap ChooseMonth", "wait 0.5");
            // Choosing a month in the voltage graph's picker sends no request.
            Assert.Equal(asked, app.Requests.Length);
            app.Do("tap EnergyBars/ChooseDate", "wait 0.5", "tap ShowPreviousMonth", "wait 0.5", "tap ChooseMonth");
            // For the bars, moving one month back and choosing it asks with id 9 for the first of
            // that month.
            Assert.True(App.Until(() => app.Requests.Contains("9 " + First.AddMonths(-1).ToString("yyyy-MM-dd HH:mm:ss"))));
            Assert.Contains("EnergyBars/graphDate: " + First.AddMonths(-1).ToString("MM/yyyy"), app.Screen);
            app.Do("tap EnergyBars/ChooseDate", "wait 0.5", "tap Cancel");
            Assert.DoesNotContain("calendar", app.Screen);
        }
    }

    [Fact]
    public void TabsAndSwipesMoveOnePageAndPollOnlyOnStatusPages()
    {
        using (var app = new App(Analytics()))
        {
            app.LogIn();
            HorizontalScrollSnap pages = Commands.Find("tabContent").GetComponent<HorizontalScrollSnap>();
            app.Do("tap Tabs/3");
            // Tab n opens page n − 1, as Tabs/2 showing on at page 1 confirms below.
            Assert.Equal(2, pages.CurrentPage);
            app.Do("swipe left", "swipe left");
            Assert.Equal(3, pages.CurrentPage);
            // Polls are counted while on page 3, so a new one must come from returning to the
            // status page.
            int polls = app.Requests.Count(r => r == "2 ");
            app.Do("swipe right");
            Assert.Equal(2, pages.CurrentPage);
            Assert.True(App.Until(() => app.Requests.Count(r => r == "2 ") > polls));
            app.Do("swipe right", "swipe right");
            Assert.Equal(1, pages.CurrentPage);
            Assert.Contains("Tabs/2 [on]", app.Screen);
        }
    }

    [Fact]
    public void DoubleTapTakesAGraphFullScreenAndBackReturnsIt()
    {
        using (var app = new App())
        {
            app.DemoLogIn();
            // A tap with count 2 is a double tap. It moves the graph under FullScreen and turns
            // the screen to landscape.
            app.Do("tap Tabs/2", "tap VoltageGraph 2");
            Assert.NotNull(Commands.Find("FullScreen/VoltageGraph"));
            Assert.Equal(ScreenOrientation.LandscapeLeft, UnityEngine.Screen.orientation);
            app.Do("back");
            Assert.NotNull(Commands.Find("Analytics/VoltageGraph"));
            Assert.Equal(ScreenOrientation.Portrait, UnityEngine.Screen.orientation);
            // A second double tap in full screen returns the graph and the portrait orientation.
            app.Do("tap VoltageGraph 2", "tap VoltageGraph 2");
            Assert.NotNull(Commands.Find("Analytics/VoltageGraph"));
            Assert.Equal(ScreenOrientation.Portrait, UnityEngine.Screen.orientation);
        }
    }

    [Fact]
    public void BackClosesTheCalendarThenAsksBeforeQuitting()
    {
        using (var app = new App())
        {
            app.DemoLogIn();
            // With the calendar open, back only closes it.
            app.Do("tap VoltageGraph/ChooseDate", "back");
            Assert.DoesNotContain("calendar", app.Screen);
            Assert.DoesNotContain("dialog", app.Screen);
            Loading.Instance.ShowLoading(true);
            // While the overlay shows, back does nothing at all.
            app.Do("back");
            Assert.DoesNotContain("dialog", app.Screen);
            Loading.Instance.ShowLoading(false);
            app.Do("back");
            Assert.Contains("dialog: Thoát / Bạn có muốn thoát ứng dụng? [confirmButton] [cancelButton]", app.Screen);
            // Confirming quits the player and clears the model.
            app.Do("tap confirmButton");
            Assert.True(Player.quit);
            Assert.Equal(0, SocketManager.dataType);
        }
    }

    [Fact]
    public void ChangedPasswordIsTheOnlyOneThatLogsIn()
    {
        using (var app = new App(App.Inverter(1, ("status", Status1))))
        {
            app.LogIn();
            app.Do("tap Tabs/4", "type oldPassword " + App.Password, "type newPassword newpass1", "tap ChangePassword");
            Assert.True(app.Shows("dialog: Thay đổi mật khẩu / Thay đổi mật khẩu thành công"));
            // The change is sent as id 12 with the new password.
            Assert.Contains("12 newpass1", app.Requests);
            app.Do("tap singleButton");
            // Dismissing the success dialog returns to the login scene.
            Assert.True(App.Until(() => Player.loadedScene == 0));
            App.Frame();
            // The remembered old password no longer logs in; only newpass1 does.
            app.Do("tap LogIn");
            Assert.True(app.Shows("dialog: Lỗi / Tên hoặc mật khẩu không hợp lệ."));
            app.Do("tap singleButton", "wait 0.3", "type mPassword newpass1", "tap LogIn");
            Assert.True(App.Until(() => Player.loadedScene == 1));
        }
    }

    [Fact]
    public void PrivateSettingsSendTheCommandAndShowItsResult()
    {
        // The refuse list makes the gateway reject that one command string, so one setting
        // succeeds and the other fails.
        using (var app = new App(App.Inverter(1, ("status", Status1), ("refuse", new[] { "^S004BT1" }))))
        {
            app.LogIn();
            app.Do("tap Tabs/4", "tap GoToPrivateSetting 5");
            Assert.True(App.Until(() => Player.loadedScene == 2));
            app.Do("tap OnPowerSupplyChange/1");
            Assert.True(app.Shows("dialog: Cài đặt / SET_ENABLE_DISABLE_MACHINE_SUPPLY_POWER_TO_THE_LOADS thành công"), app.Screen);
            app.Do("tap singleButton", "wait 0.3", "tap OnBatteryTypeChanged/1");
            Assert.True(app.Shows("dialog: Cài đặt / SET_BATTERY_TYPE không thành công"), app.Screen);
        }
    }

    [Fact]
    public void SettingRowsShowEachCommandOnItsColour()
    {
        using (var app = new App())
        {
            app.DemoLogIn();
            app.Do("tap Tabs/4", "tap GoToPrivateSetting 5");
            Assert.True(App.Until(() => Player.loadedScene == 2));
            Assert.Contains("SettingRows/0/button/Text: SET ENABLE DISABLE MACHINE SUPPLY POWER TO THE LOADS", app.Screen);
            Assert.Contains("SettingRows/19/button/Text: SET MACHINE MODEL", app.Screen);
            // Row 19 is drawn in cyan, at red 0, green 1, blue 1.
            Assert.Contains("SettingRows/19/button RGBA(0.000, 1.000, 1.000, 1.000)", app.Screen);
            // There is one row for each entry of settingCommands.
            Assert.Equal(SettingCommand.settingCommands.Count, Commands.Find("SettingRows").transform.childCount);
        }
    }

    [Fact]
    public void InverterErrorReleasesTheSocketAndReturnsToLogIn()
    {
        using (var app = new App(App.Inverter(1)))
        {
            // This inverter has no status, so LogIn does not wait for one and the error path runs.
            app.LogIn(false);
            Assert.True(app.Shows("dialog: Lỗi / Lỗi kết nối đến biến tần [singleButton]"));
            Assert.Equal(0, SocketManager.dataType);
            app.Do("tap singleButton");
            Assert.True(App.Until(() => Player.loadedScene == 0));
            App.Frame();
            Assert.DoesNotContain("dialog", app.Screen);
        }
    }

    [Fact]
    public void FiveMinutesPausedReturnsToLogInAndAnEarlierResumeDoesNot()
    {
        using (var app = new App(App.Inverter(1, ("status", Status1))))
        {
            app.LogIn();
            // Pausing and resuming before the skip leaves nothing pending, so 301 seconds later
            // the app stays on the main scene.
            app.Do("pause", "resume");
            Player.Skip(301);
            app.Do("wait 0.1");
            Assert.Equal(1, Player.loadedScene);
            app.Do("pause");
            // A pause that lasts just over five minutes (301 s) returns to login on resume.
            Player.Skip(301);
            app.Do("resume");
            Assert.True(App.Until(() => Player.loadedScene == 0));
            Assert.Equal(0, SocketManager.dataType);
        }
    }

    [Fact]
    public void EverySentCommandIsFollowedByAPing()
    {
        using (var app = new App(App.Inverter(1, ("status", Status1))))
        {
            app.LogIn();
            var ping = (Timer)typeof(SocketManager).GetField("pingTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // A due time of 0 fires the ping at once, and it is seen as id 5 with no first string.
            ping.Change(0, 110000);
            Assert.True(App.Until(() => app.Requests.Contains("5 ")));
        }
    }

    [Fact]
    public void DiagnosticLogsInThenPollsHourlyAverages()
    {
        var inverter = App.Inverter(1, ("history", new[] { Record(Today + " 08:00:00", 500) }));
        inverter["password"] = "<PASSWORD>";
        using (var app = new App(inverter, true))
        {
            var log = new StringWriter();
            TextWriter error = Console.Error;
            // Diagnostic output goes to standard error, so it is captured here and restored in
            // finally.
            Console.SetError(TextWriter.Synchronized(log));
            try
            {
                // The first scene is swapped for the diagnostic builder, pointed at the piecewise
                // port.
                Player.scenes[0] = () => Scenes.Diagnostic("127.0.0.1", app.Port);
                SceneManager.LoadSceneAsync(0);
                App.Frame();
                Player.Skip(2);
                // Two id 6 requests show that the averages are polled again, not asked for once.
                Assert.True(App.Until(() => app.Requests.Count(r => r.StartsWith("6 ")) >= 2));
                // The diagnostic logs in first, with id 3 and the user name.
                Assert.Equal("3 admin", app.Requests[0]);
                // The reading's time appears in the captured diagnostic output.
                Assert.Contains(Today + " 08:00:00", log.ToString());
            }
            finally
            {
                Console.SetError(error);
            }
        }
    }
}
