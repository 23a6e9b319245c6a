/*
 * Fills a line chart and a bar chart from lists of inverter status records, reading each record as
 * the struct type picked by SocketManager.dataType. GenerateData builds a row of time slots for a
 * day, month or year and sorts both the records and their slot indices so they pair up. It then
 * scales the vertical axis and, on the main thread, sets the axis format, clears the series and
 * adds one point per filled slot. GeneratePG does the same for daily or monthly generation totals
 * on the bar chart and its text labels. For the power graph, Start adjusts series names to the
 * model before any data arrives, and on the isApple path it draws random demo data after two
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs a HorizontalAxis on the same GameObject, because GenerateData fetches it with
/// GetComponent. graphType 1 drives Bar; types 0 and 2 drive Graph.
/// </summary>
public class GraphDataGenerator : MonoBehaviour
{
    /// <summary>
    /// graphType values: 0 plots battery_voltage, 1 fills the bar chart through GeneratePG, and 2
    /// plots PV input power beside the load series.
    /// </summary>
    private const int GRAPH_TYPE_ACQUY_VOLTAGE = 0;
    private const int GRAPH_TYPE_POWER_GEN = 1;
    private const int GRAPH_TYPE_POWER = 2;
    /// <summary>
    /// Replaced on each fill by GenerateDateTime or GeneratePG with the slot count: 720, the days
    /// in the month, or 12.
    /// </summary>
    public int TotalPoints = 10;
    public int graphType;
    public int dateType;

    /// <summary>
    /// Line chart used by graph types 0 and 2; Bar is used by type 1, and barText holds one label
    /// per bar.
    /// </summary>
    public GraphChart Graph;
    public BarChart Bar;
    public Text[] barText;

    private List<object> previousList;
    /// <summary>
    /// Timestamp of each slot, where index i is slot i. GenerateDateTime or GeneratePG fills it,
    /// and the queued drawing callback reads the field when it runs, not when it is queued.
    /// </summary>
    private List<DateTime> listDateTime;
    /// <summary>
    /// Month or year shown by GeneratePG. GenerateData ignores it and always works from
    /// DateTime.Now.
    /// </summary>
    public DateTime timeChoosen = DateTime.Now;

    /// <summary>
    /// Given to every bar category that GeneratePG creates.
    /// </summary>
    public Material BarMaterial;

    // Use this for initialization
    private void Start()
    {
        // Reset on start, so GeneratePG shows the current month until a caller sets another time.
        timeChoosen = DateTime.Now;
        if (Graph != null)
        {
            // The category changes are grouped in one batch so the chart applies them together at
            // EndBatch.
            Graph.DataSource.StartBatch();
            if (graphType == GRAPH_TYPE_POWER)
            {
                // The power graph keeps only the PV series its model has: ISV1, ISV3 and ISV4 drop
                // PV2, while ISV2 and ISV5 rename PV to PV1 next to PV2. These names must match
                // the ones GenerateData clears and fills.
                switch (SocketManager.dataType)
                {
                    case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                        Graph.DataSource.RemoveCategory("Công suất PV2");
                        break;
                    case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                        Graph.DataSource.RenameCategory("Công suất PV", "Công suất PV1");
                        break;
                    case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                        Graph.DataSource.RemoveCategory("Công suất PV2");
                        break;
                    case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                        Graph.DataSource.RemoveCategory("Công suất PV2");

                        break;
                    case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                        Graph.DataSource.RenameCategory("Công suất PV", "Công suất PV1");
                        break;
                }
            }

            Graph.DataSource.EndBatch();
        }

        // Demo path: two seconds after start, StartFake draws from empty lists, so every slot
        // falls to the random-value branch.
        if (SocketManager.isApple && SocketManager.dataType == SocketManager.SOLAR_TYPE_5000WS_ISV1)
            Invoke("StartFake", 2);
    }

    /// <summary>
    /// Invoked by name from Start. Graph type 1 goes to the monthly bar view; the other types go to
    /// the day line view.
    /// </summary>
    private void StartFake()
    {
        if (graphType == GRAPH_TYPE_POWER_GEN)
            GeneratePG(new List<object>(),
                GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_MONTH);
        else
            GenerateData(new List<object>(),
                global::GenerateData.GENERATE_DATA_TYPE_DAY);
    }


    /// <summary>
    /// Sets TotalPoints and listDateTime for the range. A day is 720 two-minute slots from midnight
    /// (720 × 2 = 1440 minutes), a month is one slot per day from the 1st, and a year is one slot
    /// per month from January.
    /// </summary>
    private void GenerateDateTime(int type)
    {
        listDateTime = new List<DateTime>();
        var now = DateTime.Now;
        var startTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);

        TotalPoints = 720;
        if (type == global::GenerateData.GENERATE_DATA_TYPE_MONTH)
        {
            TotalPoints = DateTime.DaysInMonth(now.Year, now.Month);
            startTime = new DateTime(now.Year, now.Month, 1, 0, 0, 0);
        }
        else if (type == global::GenerateData.GENERATE_DATA_TYPE_YEAR)
        {
            TotalPoints = 12;
            startTime = new DateTime(now.Year, 1, 1, 0, 0, 0);
        }

        var tempStartDateTime = startTime;
        // After the loop, tempStartDateTime sits one step past the last slot, so it marks the end
        // of the range; for a day, that is the next midnight.
        for (var i = 0; i < TotalPoints; i++)
        {
            listDateTime.Add(tempStartDateTime);

            if (type == global::GenerateData.GENERATE_DATA_TYPE_DAY)
                tempStartDateTime = tempStartDateTime.AddMinutes(2);
            else if (type == global::GenerateData.GENERATE_DATA_TYPE_MONTH)
                tempStartDateTime = tempStartDateTime.AddDays(1);
            else if (type == global::GenerateData.GENERATE_DATA_TYPE_YEAR) tempStartDateTime = tempStartDateTime.AddMonths(1);
        }

        // Only the line graph types get a fixed horizontal window.
        if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE || graphType == GRAPH_TYPE_POWER)
        {
            Graph.DataSource.StartBatch();
            Graph.DataSource.AutomaticHorizontalView = false;
            Graph.DataSource.HorizontalViewOrigin = ChartDateUtility.DateToValue(startTime);
            // The window spans the whole range, 24 hours for a day or 30 days for a 30-day month,
            // so empty slots still take their place on the axis.
            Graph.DataSource.HorizontalViewSize = ChartDateUtility.TimeSpanToValue(tempStartDateTime - startTime);
            Graph.DataSource.EndBatch();
        }
    }

    /// <summary>
    /// Expects records of the struct that matches SocketManager.dataType, each with a date_time
    /// string in the form year-month-day hour:minute:second. Returns at once when Graph is unset.
    /// The chart changes are made later on the main thread, after this method has returned.
    /// </summary>
    public void GenerateData(List<object> datas, int type)
    {
        if (Graph == null)
            return;

        // Runs first, so TotalPoints and listDateTime match this type before any slot index is
        // computed.
        GenerateDateTime(type);

        var count = datas.Count;
        Debug.Log("Count " + count);
        var times = new List<int>();

        for (var i = 0; i < datas.Count; i++)
        {
            var strTemp = string.Empty;
            switch (SocketManager.dataType)
            {
                case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                    strTemp = ((Struct._ISV1_avg_current_status) datas.ElementAt(i)).date_time;
                    break;
                case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                    strTemp = ((Struct._ISV2_avg_current_status) datas.ElementAt(i)).date_time;
                    break;
                case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                    strTemp = ((Struct._ISV4_avg_current_status) datas.ElementAt(i)).date_time;
                    break;
                case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                    strTemp = ((Struct._ISV5_avg_current_status) datas.ElementAt(i)).date_time;
                    break;
            }

            // A string without both parts, or with a non-numeric or out-of-range field, throws
            // here through int.Parse or the DateTime constructor, before anything on the chart
            // changes.
            var dateStr = strTemp.Split(' ')[0].Split('-');
            var timeStr = strTemp.Split(' ')[1].Split(':');

            var dt = new DateTime(int.Parse(dateStr[0]), int.Parse(dateStr[1]), int.Parse(dateStr[2]),
                int.Parse(timeStr[0]), int.Parse(timeStr[1]), int.Parse(timeStr[2]));

            // Rounds up to the next 2-minute boundary so each sample lands on one of the 720 day
            // slots. Example: 10:03:20 becomes 10:04:00, giving slot 30*10 + 4/2 = 302. Slots
            // count from the record's own day, so a time just before midnight, such as 23:59:30,
            // rounds to slot 720, after the last one, and is not drawn; the day, month and year
            // slots are those of the record's day.
            var day = dt.Date;
            dt = RoundUp(dt, TimeSpan.FromMinutes(2));

            // In month view a record on the 15th goes to slot 14; in year view a record from the
            // 3rd month goes to slot 2.
            if (type == global::GenerateData.GENERATE_DATA_TYPE_DAY)
                times.Add((int) (dt - day).TotalMinutes / 2);
            else if (type == global::GenerateData.GENERATE_DATA_TYPE_MONTH)
                times.Add(day.Day - 1);
            else if (type == global::GenerateData.GENERATE_DATA_TYPE_YEAR) times.Add(day.Month - 1);
        }


        // The slot indices and the sorted datas list must stay in the same order, because the
        // drawing loop takes the j-th record for the j-th matching slot. Sorting both by time
        // keeps them paired; records that share a slot are passed over together below.
        times = times.OrderBy(o => o).ToList();

        // The vertical maximum is the largest PV or load power seen. For model 3500WS1K_ISV4, PV
        // power is current times voltage (in tenths of a volt), the same product that is plotted,
        // and the battery voltage graph is scaled to the largest battery voltage.
        var maxValue = 0d;
        // For each model, maxValue is scanned only for the power graph, except for ISV4 voltage.
        // The other voltage graphs leave it at zero, which is harmless because their vertical view
        // is never set below. ISV5 uses ac_output_power where the others use apparent power.
        switch (SocketManager.dataType)
        {
            case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                if (graphType == GRAPH_TYPE_POWER)
                    foreach (Struct._ISV1_avg_current_status o in datas)
                    {
                        if (o.current_status.pv1_input_power > maxValue)
                            maxValue = o.current_status.pv1_input_power;
                        if (o.current_status.ac_output_apparent_power > maxValue)
                            maxValue = o.current_status.ac_output_apparent_power;
                    }

                // Sorting uses the date_time text, so it pairs with the sorted slot numbers only
                // when that text sorts in time order, as zero-padded year-month-day fields do.
                datas = datas.OrderBy(o => ((Struct._ISV1_avg_current_status) o).date_time).ToList();
                break;
            case SocketManager.SOLAR_TYPE_12000TL_ISV2:
            case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                if (graphType == GRAPH_TYPE_POWER)
                    foreach (Struct._ISV2_avg_current_status o in datas)
                    {
                        if (o.current_status.pv1_input_power > maxValue)
                            maxValue = o.current_status.pv1_input_power;
                        if (o.current_status.pv2_input_power > maxValue)
                            maxValue = o.current_status.pv2_input_power;
                        if (o.current_status.ac_output_apparent_power > maxValue)
                            maxValue = o.current_status.ac_output_apparent_power;
                    }

                datas = datas.OrderBy(o => ((Struct._ISV2_avg_current_status) o).date_time).ToList();
                break;
            case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                if (graphType == GRAPH_TYPE_POWER)
                    foreach (Struct._ISV4_avg_current_status o in datas)
                    {
                        var tempPower = o.current_status.pv1_input_current * o.current_status.pv1_input_voltage / 10f;
                        if (tempPower > maxValue)
                            maxValue = tempPower;
                        if (o.current_status.ac_output_apparent_power > maxValue)
                            maxValue = o.current_status.ac_output_apparent_power;
                    } else if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                    foreach (Struct._ISV4_avg_current_status o in datas)
                        if (o.current_status.battery_voltage / 10f > maxValue)
                            maxValue = o.current_status.battery_voltage / 10f;

                datas = datas.OrderBy(o => ((Struct._ISV4_avg_current_status) o).date_time).ToList();
                break;
            case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                if (graphType == GRAPH_TYPE_POWER)
                    foreach (Struct._ISV5_avg_current_status o in datas)
                    {
                        if (o.current_status.pv1_input_power > maxValue)
                            maxValue = o.current_status.pv1_input_power;
                        if (o.current_status.pv2_input_power > maxValue)
                            maxValue = o.current_status.pv2_input_power;
                        if (o.current_status.ac_output_power > maxValue)
                            maxValue = o.current_status.ac_output_power;
                    }

                datas = datas.OrderBy(o => ((Struct._ISV5_avg_current_status) o).date_time).ToList();
                break;
        }

        Debug.Log("max value " + maxValue);
        // Demo scale: fixed ceilings of 10000 for power and 220 for voltage replace the data
        // maxima.
        if (SocketManager.isApple)
        {
            if (graphType == GRAPH_TYPE_POWER)
                maxValue = 10000;
            else if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                maxValue = 220;
        }

        // This batch stays open until the queued drawing block finishes.
        Graph.DataSource.StartBatch();
        Debug.Log("max value " + maxValue);
        if (graphType == GRAPH_TYPE_POWER ||
            graphType == GRAPH_TYPE_ACQUY_VOLTAGE && SocketManager.dataType == SocketManager.SOLAR_TYPE_3500WS1K_ISV4)
        {
            if (maxValue > 0)
            {
                Graph.DataSource.AutomaticVerticallView = false;
                Graph.DataSource.VerticalViewOrigin = 0;
                // Rounds up to the next hundred: a peak of 1234 gives 12.34 → 13 → 1300, while an
                // exact 1200 stays 1200. With no positive value the view is 0 to 10.
                Graph.DataSource.VerticalViewSize = Mathf.Ceil((float) maxValue / 100) * 100;
            }
            else
            {
                Graph.DataSource.AutomaticVerticallView = false;
                Graph.DataSource.VerticalViewOrigin = 0;
                Graph.DataSource.VerticalViewSize = 10;
            }
        }

        // Axis settings are applied through the main-thread queue, and the point filling then runs
        // there too, a frame later, since the engine's objects and Random belong to the main
        // thread. The batch opened before this callback is closed only at the end of that block.
        Loom.QueueOnMainThread(() =>
        {
            if (type == global::GenerateData.GENERATE_DATA_TYPE_DAY)
            {
                // The day view shows clock times with 8 subdivisions, the month view shows dates
                // with 5, and the year view shows date and time with 4.
                GetComponent<HorizontalAxis>().Format = AxisFormat.Time;
                GetComponent<HorizontalAxis>().SubDivisions.Total = 8;
            }
            else if (type == global::GenerateData.GENERATE_DATA_TYPE_MONTH)
            {
                GetComponent<HorizontalAxis>().Format = AxisFormat.Date;
                GetComponent<HorizontalAxis>().SubDivisions.Total = 5;
            }
            else if (type == global::GenerateData.GENERATE_DATA_TYPE_YEAR)
            {
                GetComponent<HorizontalAxis>().Format = AxisFormat.DateTime;
                GetComponent<HorizontalAxis>().SubDivisions.Total = 4;
            }

            Loom.QueueOnMainThread(() =>
            {
                // Only this graph type's series are cleared, so a repeated call replaces the drawn
                // points rather than adding to them.
                if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                {
                    Graph.DataSource.ClearCategory("Điện áp acquy");
                }
                else if (graphType == GRAPH_TYPE_POWER)
                {
                    switch (SocketManager.dataType)
                    {
                        case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                            Graph.DataSource.ClearCategory("Công suất PV");
                            break;
                        case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                            Graph.DataSource.ClearCategory("Công suất PV1");
                            Graph.DataSource.ClearCategory("Công suất PV2");
                            break;
                        case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                            Graph.DataSource.ClearCategory("Công suất PV");
                            break;
                        case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                            Graph.DataSource.ClearCategory("Công suất PV");
                            break;
                        case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                            Graph.DataSource.ClearCategory("Công suất PV1");
                            Graph.DataSource.ClearCategory("Công suất PV2");
                            break;
                    }

                    Graph.DataSource.ClearCategory("Tải tức thời");
                }

                // Index into the date-sorted datas, moved forward only when a filled slot is
                // drawn.
                var j = 0;
                // Example: times [3, 3, 5] draws datas[0] at slot 3, then j moves to 2, so slot 5
                // draws datas[2] and the second record in slot 3 is never drawn.
                for (var i = 0; i < TotalPoints; i++)
                {
                    // times.Contains(i) only says that some record fell into slot i. When several
                    // records round into the same slot, the first is drawn and j passes them all.
                    if (times.Contains(i))
                    {
                        switch (SocketManager.dataType)
                        {
                            case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                                var tempData1 = (Struct._ISV1_avg_current_status) datas.ElementAt(j);
                                // battery_voltage is read in tenths, so 523 is plotted as 52.3.
                                if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                                    Graph.DataSource.AddPointToCategory("Điện áp acquy",
                                        listDateTime.ElementAt(i), (float) Math.Round(tempData1.current_status.battery_voltage / 10f, 1));
                                else if (graphType == GRAPH_TYPE_POWER)
                                {
                                    Graph.DataSource.AddPointToCategory("Công suất PV",
                                        listDateTime.ElementAt(i), tempData1.current_status.pv1_input_power);
                                    Graph.DataSource.AddPointToCategory("Tải tức thời",
                                        listDateTime.ElementAt(i),
                                        tempData1.current_status.ac_output_apparent_power);
                                }

                                break;
                            case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                            case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                                var tempData2 = (Struct._ISV2_avg_current_status) datas.ElementAt(j);
                                if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                                    Graph.DataSource.AddPointToCategory("Điện áp acquy",
                                        listDateTime.ElementAt(i), (float) Math.Round(tempData2.current_status.battery_voltage / 10f, 1));
                                else if (graphType == GRAPH_TYPE_POWER)
                                {
                                    // ISV2 and ISV3 share one struct but differ in series: ISV2
                                    // plots pv1 and pv2 apart, while ISV3 plots only pv1 under the
                                    // single PV name.
                                    if (SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV2)
                                    {
                                        Graph.DataSource.AddPointToCategory("Công suất PV1",
                                            listDateTime.ElementAt(i), tempData2.current_status.pv1_input_power);
                                        Graph.DataSource.AddPointToCategory("Công suất PV2",
                                            listDateTime.ElementAt(i), tempData2.current_status.pv2_input_power);
                                    }
                                    else
                                    {
                                        Graph.DataSource.AddPointToCategory("Công suất PV",
                                            listDateTime.ElementAt(i), tempData2.current_status.pv1_input_power);
                                    }

                                    Graph.DataSource.AddPointToCategory("Tải tức thời", listDateTime.ElementAt(i),
                                        tempData2.current_status.ac_output_apparent_power);
                                }

                                break;
                            case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                                var tempData4 = (Struct._ISV4_avg_current_status) datas.ElementAt(j);
                                if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                                    Graph.DataSource.AddPointToCategory("Điện áp acquy", listDateTime.ElementAt(i),
                                     (float) Math.Round(tempData4.current_status.battery_voltage / 10f, 1));
                                else if (graphType == GRAPH_TYPE_POWER)
                                {
                                    // ISV4 has no PV power field here, so the point is current ×
                                    // voltage / 10, the same product used for its maxValue.
                                    Graph.DataSource.AddPointToCategory("Công suất PV",
                                        listDateTime.ElementAt(i), tempData4.current_status.pv1_input_current * tempData4.current_status.pv1_input_voltage / 10f);
                                    Graph.DataSource.AddPointToCategory("Tải tức thời", listDateTime.ElementAt(i),
                                        tempData4.current_status.ac_output_apparent_power);
                                }

                                break;
                            case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                                var tempData5 = (Struct._ISV5_avg_current_status) datas.ElementAt(j);
                                if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                                    Graph.DataSource.AddPointToCategory("Điện áp acquy", listDateTime.ElementAt(i),
                                        (float) Math.Round(tempData5.current_status.battery_voltage / 10f, 1));
                                else if (graphType == GRAPH_TYPE_POWER)
                                {
                                    // ISV5 has two PV series, and its load comes from
                                    // ac_output_power.
                                    Graph.DataSource.AddPointToCategory("Công suất PV1",
                                        listDateTime.ElementAt(i), tempData5.current_status.pv1_input_power);
                                    Graph.DataSource.AddPointToCategory("Công suất PV2",
                                        listDateTime.ElementAt(i), tempData5.current_status.pv2_input_power);
                                    Graph.DataSource.AddPointToCategory("Tải tức thời", listDateTime.ElementAt(i),
                                        tempData5.current_status.ac_output_power);
                                }

                                break;
                        }

                        while (j < times.Count && times[j] == i) j++;
                    }
                    else
                    {
                        // An empty slot gets no point unless isApple is set, which leaves a gap in
                        // the line.
                        if (graphType == GRAPH_TYPE_ACQUY_VOLTAGE)
                        {
                            // The int overload of Random.Range excludes its upper bound, so demo
                            // voltages run from 48 to 52.
                            if (SocketManager.isApple)
                                Graph.DataSource.AddPointToCategory("Điện áp acquy", listDateTime.ElementAt(i),
                                    UnityEngine.Random.Range(48, 53));
                        }
                        else if (graphType == GRAPH_TYPE_POWER)
                        {
                            switch (SocketManager.dataType)
                            {
                                case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                                    if (SocketManager.isApple)
                                    {
                                        // Demo PV power lies anywhere from 0 to the current
                                        // ceiling, and only for ISV1.
                                        var power = UnityEngine.Random.Range(0, (float) maxValue);
                                        Graph.DataSource.AddPointToCategory("Công suất PV", listDateTime.ElementAt(i),
                                            power);
                                    }

                                    break;
                                case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                                    break;
                                case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                                    break;
                                case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                                    break;
                                case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                                    break;
                            }

                            if (SocketManager.isApple)
                            {
                                // Demo load stays around half the ceiling: with 10000 it falls
                                // between 4500 and 5500.
                                var load = UnityEngine.Random.Range((float) maxValue / 2 - 500,
                                    (float) maxValue / 2 + 500);
                                Graph.DataSource.AddPointToCategory("Tải tức thời", listDateTime.ElementAt(i),
                                    load);
                            }
                        }
                    }
                }

                Graph.DataSource.EndBatch();
            });
        });
    }

    /// <summary>
    /// Draws one bar per day of timeChoosen's month, or one per month of its year for the ALL type.
    /// date_time is parsed as in GenerateData, but the time is not rounded. Returns at once when
    /// Bar is unset, and unlike GenerateData it runs to the end before returning.
    /// </summary>
    public void GeneratePG(List<object> datas, int type)
    {
        if (Bar == null)
            return;

        listDateTime = new List<DateTime>();
        var now = timeChoosen;

        TotalPoints = DateTime.DaysInMonth(now.Year, now.Month);
        var startTime = new DateTime(now.Year, now.Month, 1, 0, 0, 0);

        if (type == GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_ALL)
        {
            TotalPoints = 12;
            startTime = new DateTime(now.Year, 1, 1, 0, 0, 0);
        }

        var tempStartDateTime = startTime;
        for (var i = 0; i < TotalPoints; i++)
        {
            listDateTime.Add(tempStartDateTime);

            if (type == GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_MONTH)
                tempStartDateTime = tempStartDateTime.AddDays(1);
            else if (type == GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_ALL)
                tempStartDateTime = tempStartDateTime.AddMonths(1);
        }

        // barText may hold more labels than there are bars. With 31 labels and a 30-day month, the
        // last label's parent is hidden.
        for (var i = 0; i < barText.Length; i++)
            if (i < TotalPoints)
            {
                // Each label is its bar's date, a day or, in the 12-bar yearly view, a month. Label
                // objects beyond TotalPoints are hidden through their parent.
                barText[i].text = listDateTime[i].ToShortDateString();
                // Shows the label again in case an earlier call for a shorter month hid it.
                barText[i].gameObject.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                barText[i].gameObject.transform.parent.gameObject.SetActive(false);
            }

        var times = new List<int>();
        // With an empty list, times stays empty and every bar goes to the empty-slot branch.
        if (datas.Count > 0)
        {
            for (var i = 0; i < datas.Count; i++)
            {
                var strTemp = string.Empty;
                switch (SocketManager.dataType)
                {
                    case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                        strTemp = ((Struct._ISV1_pg_data) datas.ElementAt(i)).date_time;
                        break;
                    case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                    case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                        strTemp = ((Struct._ISV2_pg_data) datas.ElementAt(i)).date_time;
                        break;
                    case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                        break;
                    case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                        strTemp = ((Struct._ISV5_pg_data) datas.ElementAt(i)).date_time;
                        break;
                }
                var dateStr = strTemp.Split(' ')[0].Split('-');
                var timeStr = strTemp.Split(' ')[1].Split(':');

                var dt = new DateTime(int.Parse(dateStr[0]), int.Parse(dateStr[1]), int.Parse(dateStr[2]),
                    int.Parse(timeStr[0]), int.Parse(timeStr[1]), int.Parse(timeStr[2]));

                // A record on the 15th becomes slot 14, which is the bar category named "15".
                if (type == GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_MONTH)
                    times.Add(dt.Day - 1);
                else if (type == GeneratePowerGenerateData.POWER_GENERATED_DATA_TYPE_ALL) times.Add(dt.Month - 1);
            }

            times = times.OrderBy(o => o).ToList();
        }

        var maxValue = 0d;
        if (datas.Count > 0)
        {
            switch (SocketManager.dataType)
            {
                case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                    // Sorting by power and taking the last record gives the largest power. The
                    // second sort by date_time then restores time order so that index pairs
                    // records with the sorted slots.
                    datas = datas.OrderBy(o => ((Struct._ISV1_pg_data) o).power).ToList();
                    maxValue = ((Struct._ISV1_pg_data) datas.ElementAt(datas.Count - 1)).power;

                    datas = datas.OrderBy(o => ((Struct._ISV1_pg_data) o).date_time).ToList();
                    break;
                case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                    datas = datas.OrderBy(o => ((Struct._ISV2_pg_data) o).power).ToList();
                    maxValue = ((Struct._ISV2_pg_data) datas.ElementAt(datas.Count - 1)).power;

                    datas = datas.OrderBy(o => ((Struct._ISV2_pg_data) o).date_time).ToList();
                    break;
                case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                    break;
                case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                    datas = datas.OrderBy(o => ((Struct._ISV5_pg_data) o).power).ToList();
                    maxValue = ((Struct._ISV5_pg_data) datas.ElementAt(datas.Count - 1)).power;

                    datas = datas.OrderBy(o => ((Struct._ISV5_pg_data) o).date_time).ToList();
                    break;
            }
        }

        // Demo scale: a fixed ceiling of 2000 replaces the data maximum.
        if (SocketManager.isApple)
            maxValue = 2000;
        Bar.DataSource.StartBatch();
        if (maxValue > 0)
        {
            Bar.DataSource.AutomaticMinValue = false;
            Bar.DataSource.MinValue = 0;
            Bar.DataSource.AutomaticMaxValue = false;
            // Rounds up to the next hundred: a largest power of 1234 gives a ceiling of 1300.
            Bar.DataSource.MaxValue = Mathf.Ceil((float) maxValue / 100) * 100;
        }
        else
        {
            Bar.DataSource.AutomaticMinValue = false;
            Bar.DataSource.MinValue = 0;
            Bar.DataSource.AutomaticMaxValue = false;
            Bar.DataSource.MaxValue = 10;
        }

        Debug.Log(maxValue);
        Bar.DataSource.EndBatch();

        // Categories are rebuilt on each call and named "1" to TotalPoints, so the bar names are
        // 1-based while the slots are 0-based.
        Bar.DataSource.ClearCategories();
        for (var i = 0; i < TotalPoints; i++)
            Bar.DataSource.AddCategory(i + 1 + "", BarMaterial);

        // index moves once per filled slot, so the n-th filled day takes the n-th record in date
        // order. This pairing holds when each day or month has a single record.
        var index = 0;
        for (var i = 0; i < TotalPoints; i++)
        {
            if (times.Contains(i))
            {
                switch (SocketManager.dataType)
                {
                    case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                        var tempData1 = (Struct._ISV1_pg_data) datas.ElementAt(index);
                        Bar.DataSource.SetValue(i + 1 + "", "All", tempData1.power);
                        break;
                    case SocketManager.SOLAR_TYPE_12000TL_ISV2:
                    case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                        var tempData2 = (Struct._ISV2_pg_data) datas.ElementAt(index);
                        Bar.DataSource.SetValue(i + 1 + "", "All", tempData2.power);
                        break;
                    case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                        break;
                    case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                        var tempData5 = (Struct._ISV5_pg_data) datas.ElementAt(index);
                        Bar.DataSource.SetValue(i + 1 + "", "All", tempData5.power);
                        break;
                }

                index++;
            }
            else
            {
                // Every bar gets a value: a random one up to the ceiling on the demo path,
                // otherwise 0.
                if (SocketManager.isApple)
                {
                    Debug.Log("asdfasdf");
                    Bar.DataSource.SetValue(i + 1 + "", "All", UnityEngine.Random.Range(0, (float) maxValue));
                }
                else
                    Bar.DataSource.SetValue(i + 1 + "", "All", 0);
            }
        }

        Bar.DataSource.EndBatch();
    }

    /// <summary>
    /// Rounds up to a multiple of d with integer ceiling division on ticks. With d of 2 minutes
    /// (1,200,000,000 ticks), 10:03:20 moves to 10:04:00, while 10:04:00 stays put because adding d
    /// − 1 ticks does not reach the next multiple. The result has DateTimeKind.Unspecified.
    /// </summary>
    private DateTime RoundUp(DateTime dt, TimeSpan d)
    {
        return new DateTime((dt.Ticks + d.Ticks - 1) / d.Ticks * d.Ticks);
    }
}
