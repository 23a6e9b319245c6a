/*
 * Drives the running app through the branches and failure paths the jobs depend on. Each test
 * builds its own App, then either types commands or calls SocketManager, GraphDataGenerator and
 * CalendarHandler directly. It checks the text screen, the gateway's request log and component
 * state. Private fields are read by reflection so a test can see whether SocketManager still holds
 * a socket, and can make TimeOutManager's timer fire at once. App resets the shared player and
 * SocketManager flags, and test parallelization is off, so tests may set statics such as dataType
 * or canChangeTab freely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The branches and error paths the jobs rest on, through the running app.</summary>
public class AppRuleTests
{
    /// <summary>
    /// Searches both static and instance non-public fields, so one helper serves the static
    /// SocketManager fields (target left null) and TimeOutManager's instance timer. A misspelled
    /// name makes GetField return null, and the test then fails with a NullReferenceException
    /// instead of an assertion message.
    /// </summary>
    static T Private<T>(Type type, string field, object target = null)
    {
        return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(target);
    }

    // Fires TimeOutManager's pending timeout now instead of waiting it out.
    static void FireTimeOut()
    {
        // Changing Interval on a running System.Timers.Timer restarts its count with the new
        // value, so the pending timeout elapses after about a millisecond. Callers first wait
        // until a request is under way, so that a timeout is actually pending.
        Private<System.Timers.Timer>(typeof(TimeOutManager), "timer", TimeOutManager.GetInstance()).Interval = 1;
    }

    /// <summary>
    /// Each refusal code is pushed straight into the login callback, with no gateway. Codes 1 and 9
    /// share one message, and 7 shares the generic message with LOG_IN_FAIL.
    /// </summary>
    [Theory]
    [InlineData(1, "Truy cập vượt quá giới hạn.")]
    [InlineData(9, "Truy cập vượt quá giới hạn.")]
    [InlineData(2, "Tên hoặc mật khẩu không hợp lệ.")]
    [InlineData(7, "Có lỗi xảy ra. Hãy thử lại.")]
    [InlineData(SocketManager.LOG_IN_FAIL, "Có lỗi xảy ra. Hãy thử lại.")]
    public void LogInRefusalShowsTheDialogForItsCode(int code, string message)
    {
        using (var app = new App())
        {
            // The overlay is raised first, so the last assertion can show that every refusal path
            // hides it again.
            Loading.Instance.ShowLoading(true);
            SocketManager.SocketCallback(code);
            Assert.True(app.Shows("dialog: Lỗi / " + message));
            // This is checked only after Shows has seen the dialog, so the overlay has had the
            // frames it needs to close.
            Assert.DoesNotContain("loading", app.Screen);
        }
    }

    [Fact]
    public void LogInWithNoAnswerHidesTheOverlayAndReleasesTheSocket()
    {
        // The listener is started but never accepts or writes. The app's connect succeeds through
        // the backlog, yet no login answer ever comes back.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        using (var app = new App())
        {
            app.Do("tap OpenCloseObjectAnimation", "type mAddress 127.0.0.1", "type mPort " + ((IPEndPoint)silent.LocalEndpoint).Port,
                "tap SaveSetting", "type mUserName admin", "type mPassword x", "tap LogIn");
            Assert.Contains("loading", app.Screen);
            // Waiting for the private client to exist ensures the timeout fires against an open
            // socket. The null check afterwards then shows that the timeout path let it go.
            Assert.True(App.Until(() => Private<TcpClient>(typeof(SocketManager), "client") != null));
            FireTimeOut();
            Assert.True(App.Until(() => !app.Screen.Contains("loading")));
            Assert.Null(Private<TcpClient>(typeof(SocketManager), "client"));
        }
        // Stopped only after the App is disposed, so the socket is released while the listener
        // still exists.
        silent.Stop();
    }

    [Fact]
    public void AnalyticReplyArrivingInPiecesGivesEveryRecord()
    {
        // Three readings an hour apart on one day. The gateway returns them as the analytic
        // history.
        var times = new[] { "2026-12-13 06:00:00", "2026-12-13 07:00:00", "2026-12-13 08:00:00" };
        var history = times.Select(time => new Dictionary<string, object> { { "date_time", time } }).ToArray();
        // Passing true routes traffic through Pieces, so the reply arrives three bytes per write
        // and must be put back together across many reads.
        using (var app = new App(App.Inverter(1, ("history", history)), true))
        {
            List<object> records = null;
            Action<List<object>, int> callback = (datas, id) => records = datas;
            SocketManager.AnalyticCallback += callback;
            try
            {
                // The assertion that follows runs at once, so it relies on StartLogIn having
                // finished the login, and set dataType to the model 1 given above, before it
                // returns.
                SocketManager.Instance.StartLogIn(App.User, App.Password, "127.0.0.1", app.Port.ToString());
                Assert.Equal(1, SocketManager.dataType);
                // Set by hand, as a status answer would set it, because this inverter is given no
                // status.
                SocketManager.canChangeTab = true;
                SocketManager.Instance.StartGetAnalytic(new DateTime(2026, 12, 13), 6);
                Assert.True(App.Until(() => records != null));
                // All three times, in order, after casting each record to the model 1 struct, show
                // that no record was lost or split when the reply was reassembled.
                Assert.Equal(times, records.Select(r => ((Struct._ISV1_avg_current_status)r).date_time));
            }
            finally
            {
                // The callback is static, so it is removed here even on failure; otherwise it
                // would keep firing in later tests.
                SocketManager.AnalyticCallback -= callback;
            }
        }
    }

    /// <summary>
    /// Builds a bare generator inside Player.Build, wired with only what each assertion reads. For
    /// bars: a BarChart with one group and 31 bars, each holding a child Text named barText, enough
    /// for the longest month. Otherwise: a GraphChart with the battery voltage category and a
    /// HorizontalAxis.
    /// </summary>
    static GraphDataGenerator Generator(bool bars)
    {
        GraphDataGenerator generator = null;
        Player.Build(() =>
        {
            var go = new GameObject("generator");
            generator = go.AddComponent<GraphDataGenerator>();
            if (bars)
            {
                generator.Bar = go.AddComponent<BarChart>();
                generator.Bar.DataSource.AddGroup("All");
                generator.barText = Enumerable.Range(0, 31).Select(i =>
                {
                    var bar = new GameObject(i.ToString());
                    var label = new GameObject("barText");
                    bar.transform.SetParent(go.transform, false);
                    label.transform.SetParent(bar.transform, false);
                    return label.AddComponent<Text>();
                }).ToArray();
                return;
            }
            generator.Graph = go.AddComponent<GraphChart>();
            generator.Graph.DataSource.AddCategory("Điện áp acquy");
            go.AddComponent<HorizontalAxis>();
        });
        // Set after the build so GenerateData and GeneratePG read the records as model 1.
        SocketManager.dataType = 1;
        return generator;
    }

    [Fact]
    public void AnalyticSlotsAreTwoMinutesOfTodayDaysOfThisMonthOrMonthsOfThisYear()
    {
        using (new App())
        {
            GraphDataGenerator generator = Generator(false);
            GraphData graph = generator.Graph.DataSource;
            DateTime now = DateTime.Now;
            // Each tuple gives the period type, the reading's time, the slot key it should land
            // on, the expected view width in days, and the axis format. For example, 10:03:20
            // lands on the 10:04 slot, 5 February moves to the 5th of the current month, and 9
            // March becomes 1 March.
            var periods = new[]
            {
                Tuple.Create(GenerateData.GENERATE_DATA_TYPE_DAY, now.Date.AddHours(10).AddMinutes(3).AddSeconds(20), now.Date.AddHours(10).AddMinutes(4), 1.0, AxisFormat.Time),
                Tuple.Create(GenerateData.GENERATE_DATA_TYPE_MONTH, new DateTime(now.Year, 2, 5, 13, 0, 0), new DateTime(now.Year, now.Month, 5), (double)DateTime.DaysInMonth(now.Year, now.Month), AxisFormat.Date),
                Tuple.Create(GenerateData.GENERATE_DATA_TYPE_YEAR, new DateTime(now.Year, 3, 9), new DateTime(now.Year, 3, 1), (new DateTime(now.Year + 1, 1, 1) - new DateTime(now.Year, 1, 1)).TotalDays, AxisFormat.DateTime)
            };
            foreach (var period in periods)
            {
                // A battery voltage of 523 is expected back as 52.3, read in tenths.
                var record = new Struct._ISV1_avg_current_status { date_time = period.Item2.ToString("yyyy-MM-dd HH:mm:ss") };
                record.current_status.battery_voltage = 523;
                // The category is cleared before each period, so a count of one means only this
                // record was plotted.
                graph.ClearCategory("Điện áp acquy");
                generator.GenerateData(new List<object> { record }, period.Item1);
                // The chart is filled on later frames, so the test waits for the single point
                // instead of reading it at once.
                Assert.True(App.Until(() => graph.Categories[0].Value.Count == 1));
                // 52.3f is a float widened to double, so it matches only if the generator stores
                // the same float value.
                Assert.Equal(new KeyValuePair<DateTime, double>(period.Item3, 52.3f), graph.Categories[0].Value[0]);
                // The view size is in seconds. One day gives 86400, and a 31-day month gives 31 ×
                // 86400.
                Assert.Equal(period.Item4 * 86400, graph.HorizontalViewSize);
                Assert.Equal(period.Item5, generator.GetComponent<HorizontalAxis>().Format);
            }

            // Model 4's battery voltage graph is scaled to its voltages, not to its load.
            SocketManager.dataType = 4;
            var model4 = new Struct._ISV4_avg_current_status { date_time = now.ToString("yyyy-MM-dd HH:mm:ss") };
            model4.current_status.battery_voltage = 523;
            model4.current_status.ac_output_apparent_power = 3000;
            generator.GenerateData(new List<object> { model4 }, GenerateData.GENERATE_DATA_TYPE_DAY);
            // The record also carries an apparent power of 3000, so a vertical view of 100 shows
            // that power did not set the scale.
            Assert.Equal(100, graph.VerticalViewSize);
        }
    }

    [Fact]
    public void EnergyBarsAreTheDaysOfTheChosenMonthOrTheMonthsOfItsYear()
    {
        using (new App())
        {
            GraphDataGenerator generator = Generator(true);
            // February 2026 has 28 days, which sets the bar count checked below.
            generator.timeChoosen = new DateTime(2026, 2, 10);
            // The two records are out of date order, to show that bars are placed by day and not
            // by list position.
            generator.GeneratePG(new List<object>
            {
                new Struct._ISV1_pg_data { date_time = "2026-02-20 00:00:00", power = 50 },
                new Struct._ISV1_pg_data { date_time = "2026-02-03 00:00:00", power = 1234 }
            }, GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_MONTH);
            var month = generator.Bar.DataSource.Values;
            Assert.Equal(28, month.Count);
            // Day 3 lands at index 2 and day 20 at index 19. Day 1 has no record and stays at 0.
            Assert.Equal(1234, month[2].Value[0]);
            Assert.Equal(50, month[19].Value[0]);
            Assert.Equal(0, month[0].Value[0]);
            // The largest bar is 1234, but the chart top is 1300, so the maximum is raised above
            // it.
            Assert.Equal(1300, generator.Bar.DataSource.MaxValue);
            Assert.Equal(new DateTime(2026, 2, 1).ToShortDateString(), generator.barText[0].text);
            // Of the 31 bars built, only the first 28 stay active for February; the rest are
            // hidden through the label's parent bar.
            Assert.True(generator.barText[27].transform.parent.gameObject.activeSelf);
            Assert.False(generator.barText[28].transform.parent.gameObject.activeSelf);

            // In the year view a May record lands at index 4 of 12. timeChoosen is still in 2026,
            // so the labels are the first day of each month of that year.
            generator.GeneratePG(new List<object> { new Struct._ISV1_pg_data { date_time = "2026-05-01 00:00:00", power = 700 } },
                GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_ALL);
            Assert.Equal(12, generator.Bar.DataSource.Values.Count);
            Assert.Equal(700, generator.Bar.DataSource.Values[4].Value[0]);
            Assert.Equal(new DateTime(2026, 2, 1).ToShortDateString(), generator.barText[1].text);
        }
    }

    [Fact]
    public void CalendarCountsDaysFromTheFirstCellOfTheMonth()
    {
        using (var app = new App())
        {
            // The demo account reaches the main scene without a gateway, which is all the calendar
            // needs.
            app.DemoLogIn();
            var calendar = SunEnergyHandler.Instance.calendar.GetComponent<CalendarHandler>();
            DateTime picked = default(DateTime);
            int kind = -1;
            // April 2026 starts on a Wednesday: cells 0 to 2 hold the end of March.
            calendar.ShowDatePicker((date, type) => { picked = date; kind = type; }, new DateTime(2026, 4, 15));
            // The wait gives the picker time to open before the screen is read.
            app.Do("wait 0.3");
            Assert.Contains("calendar/Dates/2 [off] 31\n", app.Screen);
            Assert.Contains("calendar/Dates/3 [off] 1\n", app.Screen);
            // April has 30 days, so cells 3 to 32 hold it and cell 33 shows 1 May.
            Assert.Contains("calendar/Dates/33 [off] 1\n", app.Screen);
            // Child 2 of a cell is active only for days outside the shown month: cells 2 and 33
            // but not cell 3.
            Assert.Equal(new[] { true, false, true }, new[] { 2, 3, 33 }.Select(i => calendar.dateHolder.GetChild(i).GetChild(2).gameObject.activeSelf));
            // Cell 3 is 1 April, so cell 5 gives 3 April.
            app.Do("tap Dates/5");
            Assert.Equal(new DateTime(2026, 4, 3), picked);
            Assert.Equal(0, kind);
            Assert.False(calendar.gameObject.activeSelf);
            // A cell of the month before gives that month's day.
            calendar.ShowDatePicker((date, type) => picked = date, new DateTime(2026, 4, 15));
            // Cell 2 holds the last day of March.
            app.Do("wait 0.3", "tap Dates/2");
            Assert.Equal(new DateTime(2026, 3, 31), picked);
        }
    }

    [Fact]
    public void ChangePasswordChecksInOrderAndShowsEachFailureCode()
    {
        using (var app = new App(App.Inverter(1, ("status", JobTests.Status1))))
        {
            app.LogIn();
            // Tabs/4 opens the settings page that holds the password form.
            app.Do("tap Tabs/4");
            // The order of checks is: both fields empty, then a new password shorter than five
            // characters, then a wrong old password with a valid new one. Each case trips only its
            // own check.
            var checks = new[]
            {
                Tuple.Create("", "abc", "Hãy nhập vào mật khẩu cũ và mật khẩu mới"),
                Tuple.Create("wrong", "abc", "Hãy nhập vào mật khẩu có ít nhất 5 kí tự"),
                Tuple.Create("wrong", "newpass1", "Mật khẩu cũ không đúng")
            };
            foreach (var check in checks)
            {
                app.Do("type oldPassword " + check.Item1, "type newPassword " + check.Item2, "tap ChangePassword");
                Assert.Contains("dialog: Thay đổi mật khẩu / " + check.Item3, app.Screen);
                app.Do("tap singleButton");
            }
            // No request with message id 12 is sent while any local check fails.
            Assert.DoesNotContain(app.Requests, r => r.StartsWith("12 "));
            // The new password field still holds newpass1 from the last check, so only the old one
            // is retyped.
            app.Do("type oldPassword " + App.Password, "tap ChangePassword");
            Assert.True(app.Shows("Thay đổi mật khẩu thành công"));
            // Failure codes are pushed straight into the command callback to check the dialog each
            // one maps to.
            SocketManager.Instance.CommandCallback(false, 1);
            Assert.True(app.Shows("dialog: Thay đổi mật khẩu / Lỗi cơ sở dữ liệu"));
            SocketManager.Instance.CommandCallback(false, 2);
            Assert.True(app.Shows("dialog: Thay đổi mật khẩu / Lỗi thread hệ thống, cần reset cứng thiết bị"));
        }
    }

    /// <summary>
    /// The position of each name is the index used in the section lists of the theory below. A
    /// section counts as shown when any screen line starts with tabContent/Status/ followed by its
    /// name.
    /// </summary>
    static readonly string[] Sections =
    {
        "SYSTEM_INFORMATION", "POWER_GENERATED", "WARNING_STATUS", "CURRENT_STATUS", "SETTING_PARAMS", "ENERGY_STATUS",
        "SOLAR_ACCEPTABLE_RANGE", "BATTERY_SETTING", "FLAG_STATUS", "SETTING_RANGE", "EXTRA_PARAMS", "UTILITIES", "FUNCTION_STATUS"
    };

    /// <summary>
    /// Each row gives a model, the section indices it should show, one warning field and its value,
    /// and the expected number of warning rows.
    /// </summary>
    [Theory]
    [InlineData(1, "0 1 2 3 4 8", "fault_warning_status.fan_lock", "1", 3, "Quạt ngừng")]
    [InlineData(2, "0 1 2 3 5 6 7", "warning_status.overload", "1", 3, "Overload")]
    [InlineData(4, "0 2 3 4 8", "fault_warning_status.warning_status", "0000000000100000000000000000000", 2, "Điện áp acquy quá cao")]
    [InlineData(5, "0 1 2 3 8 9 10 11 12", "warning_status.warning_status", "0001000000000000000000000000", 2, "PV loss")]
    public void EachModelShowsItsSectionsAndTheWarningsThatAreOn(int model, string sections, string warningField, string warningValue, int warningRows, string warning)
    {
        var status = new Dictionary<string, object> { { warningField, warningValue } };
        // 2214 is read in tenths and shows as 221.4 V.
        if (model == 2) status["system_information.ac_output_rating_voltage"] = 2214;
        if (model == 4)
        {
            // 3000 and 5 multiply to 15000, and the row shows 1500 W.
            status["current_status.pv1_input_voltage"] = 3000;
            status["current_status.pv1_input_current"] = 5;
        }
        if (model == 5)
        {
            // Model 5 is given the same device and function status strings as in the other model 5
            // tests.
            status["current_status.device_status"] = "00010101";
            status["function_status.function_status"] = "1111111";
        }
        using (var app = new App(App.Inverter(model, ("status", status))))
        {
            app.LogIn();
            // Matching the line end makes the warning text a whole value, not a prefix of a longer
            // one.
            Assert.True(app.Shows("| " + warning + "\n"), app.Screen);
            string[] lines = app.Screen.Split('\n');
            int[] shown = sections.Split(' ').Select(int.Parse).ToArray();
            for (int i = 0; i < Sections.Length; i++)
            {
                Assert.True(shown.Contains(i) == lines.Any(l => l.StartsWith("tabContent/Status/" + Sections[i] + "/")), Sections[i]);
            }
            Assert.Equal(warningRows, lines.Count(l => l.Contains("/WARNING_STATUS/row:")));
            if (model == 2) Assert.Contains("SYSTEM_INFORMATION/4: Đầu ra danh định | 221.4 V / 0 A", app.Screen);
            if (model == 4) Assert.Contains("CURRENT_STATUS/12: Dòng sạc PV | 1500 W", app.Screen);
        }
    }

    [Theory]
    [InlineData(49, "Bat – Load –Grid")]
    [InlineData(50, "Load – Bat – Grid")]
    [InlineData(0, "Load – Grid – Bat")]
    public void Model5PriorityIsReadAsACharacter(int priority, string shown)
    {
        // 49 and 50 are the codes of the characters '1' and '2'; 0 matches neither and gives the
        // third order.
        var status = new Dictionary<string, object>
        {
            { "current_status.device_status", "00010101" }, { "function_status.function_status", "1111111" }, { "pv_energy_supply_priority.priority", priority }
        };
        using (var app = new App(App.Inverter(5, ("status", status))))
        {
            app.LogIn();
            Assert.True(app.Shows("UTILITIES/8: Tải ưu tiên | " + shown + "\n"), app.Screen);
        }
    }

    [Fact]
    public void PrivateSettingSendsEachCommandStringAndTimesOut()
    {
        using (var app = new App(App.Inverter(1, ("status", JobTests.Status1))))
        {
            app.LogIn();
            // Scene 2 is the private settings scene that this tap leads to.
            app.Do("tap Tabs/4", "tap GoToPrivateSetting 5");
            Assert.True(App.Until(() => Player.loadedScene == 2));
            var commands = new[]
            {
                Tuple.Create("OnPowerSupplyChange/0", "^S005LON0"),
                Tuple.Create("OnSolarEnergyDistributionChanged/02", "^S006SEP02"),
                Tuple.Create("OnEnergyDistributionChanged/1,1,0,1,0,1,/1", "^S017BCA1,1,0,1,0,1,1"),
                Tuple.Create("OnBatteryTypeChanged/2", "^S004BT2")
            };
            foreach (var command in commands)
            {
                app.Do("tap " + command.Item1);
                Assert.True(app.Shows("thành công"));
                // Each command goes out as message id 11 followed by its command string, built
                // from the tapped button's arguments.
                Assert.Equal("11 " + command.Item2, app.Requests.Last());
                // The dialog is dismissed, with time to close, before the next tap.
                app.Do("tap singleButton", "wait 0.3");
            }
            // With the gateway stopped, the next command gets no answer, and the forced timeout
            // must show the error dialog.
            app.Gateway.Stop();
            app.Do("tap OnPowerSupplyChange/1");
            FireTimeOut();
            Assert.True(app.Shows("dialog: Lỗi / Có lỗi xảy ra hãy thử lại"));
        }
    }

    [Fact]
    public void FailedReceiveReleasesTheSocketAndReturnsToLogIn()
    {
        using (var app = new App(App.Inverter(1, ("status", JobTests.Status1))))
        {
            app.LogIn();
            // The gateway is stopped before the analytics tab asks for data, so the receive fails.
            app.Gateway.Stop();
            app.Do("tap Tabs/2");
            Assert.True(App.Until(() => Player.loadedScene == 0));
            // The failure path clears the model as well as leaving the main scene, and shows no
            // dialog.
            Assert.Equal(0, SocketManager.dataType);
            Assert.DoesNotContain("dialog", app.Screen);
        }
    }
}
