/*
 * Renders one section of an inverter's status and settings into a Unity UI panel built from
 * RowCallback rows. The inspector field type picks the section and SocketManager.dataType picks
 * the device data layout. While the component is enabled it listens to SocketManager's static
 * callbacks. OnGetGeneralData passes each response object to HandleISV1, HandleISV23, HandleISV4
 * or HandleISV5, which cast it to that device's data type and queue the row writes onto the main
 * thread through Loom. Most sections write fixed row indices into the values array captured in
 * Start, while warning sections destroy all children and rebuild them from rowPrefab, resizing the
 * LayoutElement to fit. For current status on ISV1 and ISV2/ISV3 the latest status is kept so that
 * RefreshValue can redraw a few rows five seconds after the last message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Linq;
/// <summary>
/// Needs a RectTransform on the same object, RowCallback rows beneath it, and a LayoutElement if it
/// shows warnings. A warning section resizes through that LayoutElement. One instance handles
/// exactly one section, so a screen with several sections holds several BlockHandler objects that
/// all receive the same SocketManager events.
/// </summary>
public class BlockHandler : MonoBehaviour
{
    /// <summary>
    /// Section identifiers that are compared against the public type field in every handler's
    /// switch. Not every device handles every section. ISV1 covers 0–4 and 8, ISV2/ISV3 cover 0–3
    /// and 5–7, ISV4 covers 0, 2–4 and 8, and ISV5 covers 0–3 and 8–12. An unmatched combination
    /// leaves the rows untouched, because none of the switches has a default.
    /// </summary>
    public const int TYPE_SYSTEM_INFORMATION = 0;
    public const int TYPE_POWER_GENERATED = 1;
    public const int TYPE_WARNING_STATUS = 2;
    public const int TYPE_CURRENT_STATUS = 3;
    public const int TYPE_SETTING_PARAMS = 4;
    public const int TYPE_ENERGY_STATUS = 5;
    public const int TYPE_SOLAR_ACCEPTABLE_RANGE = 6;
    public const int TYPE_BATTERY_SETTING = 7;
    public const int TYPE_FLAG_STATUS = 8;
    public const int TYPE_SETTING_RANGE = 9;
    public const int TYPE_EXTRA_PARAMS = 10;
    public const int TYPE_UTILITIES = 11;
    public const int TYPE_FUNCTION_STATUS = 12;
    /// <summary>
    /// Selects which section this block renders and is matched against the TYPE_ constants above.
    /// It is also read in OnEnable and OnDisable to decide whether the day peak callback is wired.
    /// Changing it at runtime affects only the next message.
    /// </summary>
    public int type;
    /// <summary>
    /// Instantiated for every row of a warning section. GetComponent&lt;RowCallback&gt;() on the
    /// new instance is used without a check, so the prefab must carry a RowCallback.
    /// </summary>
    public GameObject rowPrefab;

    /// <summary>
    /// Captured once in Start, in hierarchy order, by GetComponentsInChildren. Every handler
    /// addresses rows by position, so the child order in the scene defines which label lands where.
    /// The panel must hold at least as many rows as the highest index its section writes. Rows that
    /// a handler deactivates later stay in the array and are simply hidden.
    /// </summary>
    private RowCallback[] values;
    /// <summary>
    /// Cleared by OnError while an error is reported. While it is false, OnGetGeneralData discards
    /// every incoming response, so the panel keeps its last values.
    /// </summary>
    private bool canUpdate = true;
    private float height;
    private float width;
    private RectTransform rectTransform;
    /// <summary>
    /// Last current-status object, held as object so RefreshValue can cast it back to the type that
    /// matches SocketManager.dataType. It is written only in the CURRENT_STATUS branches. For ISV1
    /// and ISV2/ISV3 it must be set before the scheduled RefreshValue runs, because that method
    /// casts it without a null check.
    /// </summary>
    private System.Object current_status;

    /// <summary>
    /// Parsed in Start and used only by the ISV2/ISV3 current-status branch to colour the
    /// grid-present row. The ISV1 and ISV4 branches use Color.gray instead.
    /// </summary>
    private Color gray;

    /// <summary>
    /// Runs once before the first frame. It parses the colour, collects the rows, possibly renders
    /// a built-in ISV1 sample, and records the panel size. The rows must be collected before
    /// HandleISV1 is called here, because the queued lambda reads the values field when it runs.
    /// </summary>
    private void Start()
    {
        // Converts the hex string to a Color through Unity's ColorUtility. The bool result is
        // ignored, so if parsing failed the field would keep its default value.
        ColorUtility.TryParseHtmlString("#525454", out gray);
        // Uses the overload without includeInactive, so only children that are active at this
        // moment are collected. A row disabled in the scene at start would be missing, and every
        // later index would shift by one.
        values = gameObject.GetComponentsInChildren<RowCallback>();
        // Only the ISV1 case does anything at start. The other device types wait for the first
        // SocketManager.GeneralStatusCallback before any row is written.
        switch (SocketManager.dataType)
        {
            case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                {
                    // The sample data below is built only when SocketManager.isApple is set.
                    // Otherwise an ISV1 panel stays empty until data arrives through the callback.
                    if (SocketManager.isApple)
                    {
                        // Builds an _ISV1_data with fixed literal values and renders it through
                        // the same path as live data. fault_warning_status, setting_params and
                        // flag_status are created but none of their fields are assigned, so those
                        // sections show whatever the freshly constructed objects hold.
                        Struct._ISV1_data data = new Struct._ISV1_data();
                        data.system_information = new Struct._ISV1_system_information();
                        // Ratings arrive in tenths. HandleISV1 divides by 10f, so 2214 is shown as
                        // 221.4 V and 1092 as 109.2 A.
                        data.system_information.ac_input_rating_voltage = 2214;
                        data.system_information.ac_input_rating_current = 1092;
                        data.system_information.battery_rating_voltage = 2304;
                        data.system_information.main_cpu_version = "21034975";
                        data.system_information.serial = "324523453";
                        data.system_information.slave1_cpu_version = "123413";
                        data.system_information.slave2_cpu_version = "234523";

                        data.power_generated = new Struct._ISV1_power_generated();
                        // Energy counters are in watt-hours. HandleISV1 shows 4536 as 4.536 kWh
                        // and 5784567 as 5784.567 kWh after dividing by 1000 and rounding to three
                        // decimals.
                        data.power_generated.day_power = 4536;
                        data.power_generated.month_power = 98767;
                        data.power_generated.year_power = 2349578;
                        data.power_generated.total_power = 5784567;

                        // Left without assigned fields. Which warning rows the sample produces
                        // therefore depends only on how the constructed object initialises its
                        // members.
                        data.fault_warning_status = new Struct._ISV1_fault_warning_status();

                        data.current_status = new Struct._ISV1_current_status();
                        // HandleISV1 divides active power by 1000 but prints apparent power
                        // unchanged. With these values the load row reads 2453 VA / 9.304 kW.
                        data.current_status.ac_output_active_power = 9304;
                        data.current_status.ac_output_apparent_power = 2453;
                        data.current_status.ac_output_freq = 56;
                        data.current_status.ac_output_voltage = 2230;
                        data.current_status.battery_capacity = 0;
                        data.current_status.battery_charging_current = 0;
                        data.current_status.battery_discharge_current = 0;
                        data.current_status.battery_power_direction = 0;
                        // Shown as 324.3 V, because battery voltage is in tenths. The capacity and
                        // current fields set to 0 above are printed unchanged as 0 % and 0 A.
                        data.current_status.battery_voltage = 3243;
                        data.current_status.grid_freq = 345;
                        data.current_status.grid_voltage = 3453;
                        data.current_status.inverter_heatsink_temperature = 100;
                        data.current_status.output_load_percent = 90;
                        data.current_status.pv1_input_power = 3453;
                        data.current_status.pv1_input_voltage = 2623;
                        data.current_status.working_mode = 0;

                        data.setting_params = new Struct._ISV1_setting_params();

                        data.flag_status = new Struct._ISV1_flag_status();
                        // Passed as object so it goes through the same cast as live responses. The
                        // data is rendered for whatever section this block's type selects, and the
                        // call does not depend on canUpdate.
                        HandleISV1(data);
                    }
                    break;
                }
            // ISV2 and ISV3 share one case label here, just as they share HandleISV23 in
            // OnGetGeneralData.
            case SocketManager.SOLAR_TYPE_12000TL_ISV2:
            case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                {
                    break;
                }
            case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                {
                    break;
                }
            case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                {
                    break;
                }
        }

        // Reads the panel's current rect size once, at start. Later layout changes, such as the
        // preferredHeight set by warning sections, do not update these fields.
        rectTransform = GetComponent<RectTransform>();
        width = rectTransform.rect.width;
        height = rectTransform.rect.height;
    }

    /// <summary>
    /// Subscribes on every enable and is paired with OnDisable, so a block that is hidden and shown
    /// again ends up with exactly one subscription per event.
    /// </summary>
    private void OnEnable()
    {
        SocketManager.GeneralStatusCallback += OnGetGeneralData;
        SocketManager.ErrorCallback += OnError;
        // Only a current-status block on an ISV5 device listens for day peak data. HandleISV5
        // leaves rows 15 and 16 of that section active and never writes them, so OnDayPeak is
        // their only writer.
        if (SocketManager.dataType == SocketManager.SOLAR_TYPE_8000WS1K_ISV5 && type == TYPE_CURRENT_STATUS)
        {
            SocketManager.DayPeakCallback += OnDayPeak;
        }
    }

    /// <summary>
    /// Mirrors OnEnable using the same condition. SocketManager's events are accessed statically,
    /// so a handler left attached would keep running against this component after it is disabled.
    /// </summary>
    private void OnDisable()
    {
        SocketManager.GeneralStatusCallback -= OnGetGeneralData;
        SocketManager.ErrorCallback -= OnError;
        if (SocketManager.dataType == SocketManager.SOLAR_TYPE_8000WS1K_ISV5 && type == TYPE_CURRENT_STATUS)
        {
            SocketManager.DayPeakCallback -= OnDayPeak;
        }
    }

    /// <summary>
    /// Writes the two day-peak rows of an ISV5 current-status panel. The write is queued through
    /// Loom because Unity objects may only be touched on the main thread. The panel must have at
    /// least 17 rows.
    /// </summary>
    private void OnDayPeak(Struct._ISV5_day_peak dayPeak)
    {
        Loom.QueueOnMainThread(() =>
        {
            Debug.Log("values " + values.Length);
            // Peaks arrive in watts. A day_peak_pv1 of 2500 shows as 2.5 kW followed by the
            // datetime text exactly as received.
            values[15].SetRow("PV1 cực đại", dayPeak.day_peak_pv1 / 1000f + " kW / " + dayPeak.datetime_pv1);
            values[16].SetRow("PV2 cực đại", dayPeak.day_peak_pv2 / 1000f + " kW / " + dayPeak.datetime_pv2);
        });
    }

    /// <summary>
    /// Single entry point for SocketManager.GeneralStatusCallback. It routes the response by device
    /// type, and every block receives every response, filtering by its own type only later inside
    /// the handler.
    /// </summary>
    private void OnGetGeneralData(System.Object response)
    {
        // Set from OnError. While an error is active, responses are dropped here rather than
        // queued, so nothing stale is rendered when the connection recovers.
        if (!canUpdate)
        {
            return;
        }
        // The response's real type must match dataType. Each handler casts before queuing, so a
        // mismatch throws InvalidCastException on the thread that raised the callback. A dataType
        // without a case is ignored.
        switch (SocketManager.dataType)
        {
            case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                {
                    HandleISV1(response);
                    break;
                }
            case SocketManager.SOLAR_TYPE_12000TL_ISV2:
            case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                {
                    HandleISV23(response);
                    break;
                }
            case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                {
                    HandleISV4(response);
                    break;
                }
            case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                {
                    HandleISV5(response);
                    break;
                }
        }
        
    }

    /// <summary>
    /// Renders ISV1 data for this block's section. The cast happens on the calling thread, and the
    /// row writes are queued to the main thread. The lambda captures status, so it renders exactly
    /// the response that triggered it even if newer ones arrive before it runs.
    /// </summary>
    private void HandleISV1(System.Object response)
    {
        // A failed cast here throws before anything is queued, leaving the panel unchanged.
        var status = (Struct._ISV1_data)response;

        // Every UI change, including Destroy and Instantiate in the warning branch, happens inside
        // this queued lambda. This keeps all Unity calls on the main thread.
        Loom.QueueOnMainThread(() =>
        {
            switch (type)
            {
                case TYPE_SYSTEM_INFORMATION:
                    {
                        var system_information = status.system_information;
                        // System information fills rows 0 through 5 and hides the rest, so the
                        // panel can share a row layout with longer sections.
                        values[0].SetRow("Tên thiết bị", "InfiniSolar V 4 kW");
                        values[1].SetRow("Serial Number", system_information.serial);
                        // Joins the three CPU versions with slashes, for example
                        // "21034975/123413/234523" for the sample data in Start.
                        values[2].SetRow("Phiên bản firmware",
                            system_information.main_cpu_version + "/" + system_information.slave1_cpu_version + "/" + system_information.slave2_cpu_version);
                        values[3].SetRow("Đầu vào danh định",
                            system_information.ac_input_rating_voltage / 10f + " V / "
                            + system_information.ac_input_rating_current / 10f + " A");
                        values[4].SetRow("Điện áp acquy danh định", system_information.battery_rating_voltage / 10f + " V");
                        values[5].SetRow("Phiên bản phần mềm giám sát", SocketManager.firmwareVersion + "");
                        // Hides every row from index 6 on. The hidden rows stay in values and are
                        // never re-enabled by this section.
                        for (int i=6; i< values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }

                        break;
                    }
                case TYPE_POWER_GENERATED:
                    {
                        var power_generated = status.power_generated;
                        // Casting to float before dividing avoids integer division, which would
                        // turn 4536 into 4. float keeps only about seven significant digits.
                        // Math.Round then trims the widened double to three decimals, so 5784567
                        // becomes 5784.567.
                        values[0].SetRow("Sản lượng điện hôm nay", Math.Round((float)power_generated.day_power / 1000, 3) + " kWh");
                        values[1].SetRow("Sản lượng điện tháng", Math.Round((float)power_generated.month_power / 1000, 3) + " kWh");
                        values[2].SetRow("Sản lượng điện năm", Math.Round((float)power_generated.year_power / 1000, 3) + " kWh");
                        // Unlike HandleISV23 and HandleISV5, this branch scales total power from
                        // Wh to kWh the same way as the daily, monthly and yearly values.
                        values[3].SetRow("Tổng sản lượng điện", Math.Round((float)power_generated.total_power / 1000, 3) + " kWh");

                        break;
                    }
                case TYPE_WARNING_STATUS:
                    {
                        // The warning section does not use values. It rebuilds its whole child
                        // list from rowPrefab on every message, so the number of rows tracks the
                        // number of active warnings.
                        var fault_warning_status = status.fault_warning_status;

                        // Removes every existing child, including any rows placed in the scene.
                        // Destroy takes effect at the end of the frame, so the old children still
                        // exist while the new rows are instantiated after them, and they are gone
                        // before the frame is drawn.
                        foreach (Transform child in transform)
                        {
                            Destroy(child.gameObject);
                        }

                        // Counts the listed warning rows. The first row gets the heading label and
                        // later ones get an empty label, so the list reads as one labelled group.
                        // The final count also sets the panel height.
                        int count = 0;
                        // Any non-zero fault_code produces the positive text. The code value
                        // itself is not shown in this section.
                        if (fault_warning_status.fault_code == 0)
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Lỗi hệ thống", "Không");
                        } else
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Lỗi hệ thống", "Có");
                        }

                        // The panel shows the "no warnings" row only when every flag is zero. A
                        // single non-zero flag switches to the detailed list below.
                        if (fault_warning_status.line_fault == 0
                            && fault_warning_status.output_circuit_shortcut == 0
                            && fault_warning_status.inverter_over_temperature == 0
                            && fault_warning_status.fan_lock == 0
                            && fault_warning_status.battery_voltage_high == 0
                            && fault_warning_status.battery_voltage_low == 0
                            && fault_warning_status.battery_under == 0
                            && fault_warning_status.over_load == 0
                            && fault_warning_status.eeprom_fault == 0
                            && fault_warning_status.power_limit == 0
                            && fault_warning_status.pv1_voltage_high == 0
                            && fault_warning_status.pv2_voltage_high == 0
                            && fault_warning_status.mppt1_overload_warning == 0
                            && fault_warning_status.mppt2_overload_warning == 0
                            && fault_warning_status.battery_too_low_for_scc1 == 0
                            && fault_warning_status.battery_too_low_for_scc2 == 0)
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Không");
                            // With no warnings the panel holds just two rows, the fault row and
                            // the summary row. The height is fixed at 200 with nothing added.
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200;
                        } else
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Có");

                            if (fault_warning_status.line_fault != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                // The flags are checked in a fixed order, so the first active flag
                                // in this sequence carries the heading, whichever flags are set.
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Mất lưới");
                                count++;
                            }
                            if (fault_warning_status.output_circuit_shortcut != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Ngắn mạch đầu ra");
                                count++;
                            }
                            if (fault_warning_status.inverter_over_temperature != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Quá nhiệt");
                                count++;
                            }
                            if (fault_warning_status.fan_lock != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Quạt ngừng");
                                count++;
                            }
                            if (fault_warning_status.battery_voltage_high != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp acquy cao");
                                count++;
                            }
                            if (fault_warning_status.battery_voltage_low != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp acquy thấp");
                                count++;
                            }
                            if (fault_warning_status.battery_under != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp acquy dưới");
                                count++;
                            }
                            if (fault_warning_status.over_load != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Quá tải");
                                count++;
                            }
                            if (fault_warning_status.eeprom_fault != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Lỗi eeprom");
                                count++;
                            }
                            if (fault_warning_status.power_limit != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Công suất giới hạn");
                                count++;
                            }
                            if (fault_warning_status.pv1_voltage_high != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp pv cao");
                                count++;
                            }
                            if (fault_warning_status.pv2_voltage_high != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp pv2 cao");
                                count++;
                            }
                            if (fault_warning_status.mppt1_overload_warning != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Mppt1 quá tải");
                                count++;
                            }
                            if (fault_warning_status.mppt2_overload_warning != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Mppt2 quá tải");
                                count++;
                            }
                            if (fault_warning_status.battery_too_low_for_scc1 != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp acquy quá thấp cho scc1");
                                count++;
                            }
                            if (fault_warning_status.battery_too_low_for_scc2 != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Điện áp acquy quá thấp cho scc2");
                                count++;
                            }

                            // The height is 200 plus 50 for each listed warning, for example 3
                            // warnings give 350; with no warning it is 200.
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200 + 50 * count;
                        }

                        break;
                    }
                case TYPE_CURRENT_STATUS:
                    {
                        var current_status = status.current_status;

                        // Restarts a one-shot five-second timer on every current-status message.
                        // RefreshValue runs only if no newer message arrives within five seconds,
                        // and it runs once, not repeatedly. The method is named by string, so
                        // renaming RefreshValue silently stops this.
                        CancelInvoke("RefreshValue");
                        Invoke("RefreshValue", 5f);

                        // Stored so that RefreshValue can redraw rows 3, 4, 5 and 7 from this same
                        // reading without waiting for another message.
                        this.current_status = current_status;

                        // A grid voltage of zero or less counts as no grid. The row switches to
                        // red and back to gray on every message, so the colour always matches the
                        // latest reading.
                        if (current_status.grid_voltage <= 0)
                        {
                            values[0].SetRow("Trạng thái điện lưới", "Không");
                            values[0].SetColor(Color.red);
                        }
                        else
                        {
                            values[0].SetRow("Trạng thái điện lưới", "Có");
                            values[0].SetColor(Color.gray);
                        }

                        // Row 1 of the ISV1 current-status layout is never used. It is hidden
                        // here, and the following indices start at 2.
                        values[1].gameObject.SetActive(false);

                        // Only modes 0 to 5 have text. Any other value leaves row 2 with whatever
                        // it showed before.
                        switch (current_status.working_mode)
                        {
                            case 0:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Power on mode");
                                    break;
                                }
                            case 1:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Standby mode");
                                    break;
                                }
                            case 2:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Bypass mode");
                                    break;
                                }
                            case 3:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Battery mode");
                                    break;
                                }
                            case 4:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Fault mode");
                                    break;
                                }
                            case 5:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Hybrid mode");
                                    break;
                                }
                        }
                        // Voltage and frequency are both in tenths here. For example, 2300 and 500
                        // would show as 230 V / 50 Hz. HandleISV23 reads frequency in hundredths
                        // instead.
                        values[3].SetRow("Điện áp/ Tần số lưới", current_status.grid_voltage / 10f + " V / " + current_status.grid_freq / 10f + " Hz");
                        values[4].SetRow("Điện áp ra/ Tần số đầu ra", current_status.ac_output_voltage / 10f + " V / " + current_status.ac_output_freq / 10f + " Hz");
                        // Apparent power is printed as received in VA, and active power is divided
                        // by 1000 into kW. For example, 2453 and 9304 become 2453 VA / 9.304 kW.
                        values[5].SetRow("Tải tiêu thụ", current_status.ac_output_apparent_power + " VA / " + current_status.ac_output_active_power / 1000f + " kW");
                        values[6].SetRow("Phần trăm tải", current_status.output_load_percent + " %");  
                        values[7].SetRow("Điện áp/ Công suất PV", current_status.pv1_input_voltage / 10f + " V / " + current_status.pv1_input_power / 1000f + " kW");
                        values[8].SetRow("Điện áp acquy", current_status.battery_voltage / 10f + " V");
                        values[9].SetRow("Dung lượng acquy", current_status.battery_capacity + " %");
                        values[10].SetRow("Dòng xả acquy", current_status.battery_discharge_current + " A");
                        values[11].SetRow("Dòng sạc acquy", current_status.battery_charging_current + " A");
                        // Directions 0, 1 and 2 each have text. Another value leaves row 12
                        // unchanged from the previous message.
                        switch (current_status.battery_power_direction)
                        {
                            case 0:
                                values[12].SetRow("Trạng thái acquy", "Không");
                                break;
                            case 1:
                                values[12].SetRow("Trạng thái acquy", "Sạc");
                                break;
                            case 2:
                                values[12].SetRow("Trạng thái acquy", "Xả");
                                break;
                        }

                        values[13].SetRow("Nhiệt độ tản nhiệt", current_status.inverter_heatsink_temperature + " °C");
                        // Reads the day peak from the same response, not from DayPeakCallback,
                        // which is wired only for ISV5. The peak is in watts, so 2500 shows as 2.5
                        // kW.
                        values[14].SetRow("PV cực đại", status.day_peak.day_peak / 1000f + " kW / " + status.day_peak.datetime);

                        // ISV1 current status uses rows 0 through 14, with row 1 hidden.
                        // Everything from 15 on is hidden.
                        for (int i = 15; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_SETTING_PARAMS:
                    {
                        var setting_params = status.setting_params;
                        // Settings are in tenths of a volt and tenths of a hertz, like the status
                        // values. Some long-labelled rows get SetSize after SetRow.
                        values[0].SetRow("Điện áp/ tần số đầu ra", setting_params.ac_output_voltage / 10f + " V / " + setting_params.ac_output_freq / 10f + " Hz");
                        // Only 0 selects the first text. Every other value shows the second.
                        values[1].SetRow("Dải điện áp đầu vào", setting_params.ac_input_voltage_range == 0 ? "Appliance" : "UPS");
                        values[2].SetRow("Điện áp ngừng xả của ắc quy khi mất điện lưới", setting_params.battery_under_voltage / 10f + " V");
                        values[2].SetSize();
                        values[3].SetRow("Điện áp ngừng xả ắc quy khi có điện lưới", setting_params.battery_recharge_voltage / 10f + " V");
                        values[3].SetSize();
                        values[4].SetRow("Điện áp cho phép ắc quy xả lại khi có điện lưới", setting_params.battery_redischarge_voltage / 10f + " V"); 
                        values[4].SetSize();
                        values[5].SetRow("Điện áp sạc thả nổi", setting_params.charging_float_voltage / 10f + " V");
                        values[6].SetRow("Điện áp sạc tăng cường", setting_params.charging_bulk_voltage / 10f + " V");
                        values[7].SetRow("Dòng điện sạc acquy lớn nhất", setting_params.max_charging_current + " A");
                        values[8].SetRow("Dòng sạc ắc quy lớn nhất từ điện lưới", setting_params.max_ac_charging_current + " A");
                        values[8].SetSize();
                        // The battery type and the three priority switches below each leave their
                        // row unchanged for an unlisted value.
                        switch (setting_params.battery_type)
                        {
                            case 0:
                                values[9].SetRow("Loại acquy", "AGM");
                                break;
                            case 1:
                                values[9].SetRow("Loại acquy", "Flooded");
                                break;
                            case 2:
                                values[9].SetRow("Loại acquy", "Người dùng quy định");
                                break;
                        }

                        switch (setting_params.output_source_priority)
                        {
                            case 0:
                                values[10].SetRow("Thứ tự ưu tiên cấp tải", "Mặt trời-Lưới điện-Acquy");
                                values[10].SetSize();
                                break;
                            case 1:
                                values[10].SetRow("Thứ tự ưu tiên cấp tải", "Mặt trời-Acquy-Lưới điện");
                                values[10].SetSize();
                                break;
                        }

                        switch (setting_params.charger_source_priority)
                        {
                            case 0:
                                values[11].SetRow("Thứ tự ưu tiên sạc acquy", "Mặt trời trước");
                                values[11].SetSize();
                                break;
                            case 1:
                                values[11].SetRow("Thứ tự ưu tiên sạc acquy", "Mặt trời và Lưới điện");
                                values[11].SetSize();
                                break;
                            case 2:
                                values[11].SetRow("Thứ tự ưu tiên sạc acquy", "Chỉ năng lượng mặt trời");
                                values[11].SetSize();
                                break;
                        }

                        switch (setting_params.solar_power_priority)
                        {
                            case 0:
                                values[12].SetRow("Thứ tự ưu tiên NLMT", "Acquy-Tải-Lưới điện");
                                values[12].SetSize();
                                break;
                            case 1:
                                values[12].SetRow("Thứ tự ưu tiên NLMT", "Tải-Acquy-Lưới điện");
                                values[12].SetSize();
                                break;
                        }

                        // The settings layout uses rows 0 through 12. Rows from 13 on are hidden.
                        for (int i = 13; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_FLAG_STATUS:
                    {
                        var flag_status = status.flag_status;
                        // Each flag maps 0 to Disable and any non-zero value to Enable. The eight
                        // flags fill rows 0 to 7.
                        values[0].SetRow("Còi", flag_status.buzzer == 0 ? "Disable" : "Enable");
                        values[1].SetRow("Khởi động lại khi quá tải", flag_status.overload_restart == 0 ? "Disable" : "Enable");
                        values[2].SetRow("Khởi động lại khi quá nhiệt", flag_status.overtemperature_restart == 0 ? "Disable" : "Enable");
                        values[3].SetRow("Sáng đèn LCD", flag_status.lcd_backlight_on == 0 ? "Disable" : "Enable");
                        values[4].SetRow("Cảnh báo khi mất nguồn", flag_status.alarm_when_source_interrupt == 0 ? "Disable" : "Enable");
                        values[5].SetRow("Ghi lại lỗi", flag_status.fault_code_record == 0 ? "Disable" : "Enable");
                        values[6].SetRow("Chuyển sang chạy điện lưới khi quá tải", flag_status.overload_bypass == 0 ? "Disable" : "Enable");
                        values[6].SetSize();
                        values[7].SetRow("Màn hình chờ mặc định", flag_status.default_lcd_after_1timeout == 0 ? "Disable" : "Enable");

                        for (int i = 8; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
            }

            // Runs after every branch, even when no case matched type. It forces the canvas layout
            // to rebuild now, so new text and any changed preferredHeight are applied in this
            // frame rather than the next.
            Canvas.ForceUpdateCanvases();

        });
    }

    /// <summary>
    /// Handles both ISV2 and ISV3 devices, which share the _ISV2_data layout. The differences are
    /// only in labels and in which PV2 rows are shown, chosen by comparing SocketManager.dataType
    /// inside the branches.
    /// </summary>
    private void HandleISV23(System.Object response)
    {
        var status = (Struct._ISV2_data)response;

        Loom.QueueOnMainThread(() =>
        {
            switch (type)
            {
                case TYPE_SYSTEM_INFORMATION:
                    {
                        var system_information = status.system_information;
                        // The device name is chosen from dataType, not from anything in the
                        // response.
                        values[0].SetRow("Tên thiết bị", SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV2 ? "InfiniSolar 5 kW" : "InfiniSolar Super 4 kW");
                        values[1].SetRow("Serial Number", system_information.serial);
                        values[2].SetRow("Phiên bản CPU chính", system_information.main_cpu_version);
                        values[3].SetRow("Phiên bản CPU phụ", system_information.secondary_cpu_version);
                        values[4].SetRow("Đầu ra danh định",
                            system_information.ac_output_rating_voltage / 10f + " V / "
                            + system_information.ac_output_rating_current / 10f + " A");
                        values[5].SetRow("Điện áp acquy danh định", system_information.battery_rating_voltage / 10f + " V");
                        values[6].SetRow("Phiên bản phần mềm giám sát", SocketManager.firmwareVersion + "");
                        for (int i = 7; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_POWER_GENERATED:
                    {
                        var power_generated = status.power_generated;
                        values[0].SetRow("Sản lượng điện hôm nay", Math.Round((float)power_generated.day_power / 1000, 3) + " kWh");
                        values[1].SetRow("Sản lượng điện tháng", Math.Round((float)power_generated.month_power / 1000, 3) + " kWh");
                        values[2].SetRow("Sản lượng điện năm", Math.Round((float)power_generated.year_power / 1000, 3) + " kWh");
                        // Total power is printed with a kWh suffix without the division by 1000
                        // applied to the other three counters. The month and year rows are then
                        // hidden, leaving only today and total visible.
                        values[3].SetRow("Tổng sản lượng điện", power_generated.total_power + " kWh");
                        values[1].gameObject.SetActive(false);
                        values[2].gameObject.SetActive(false);
                        break;
                    }
                case TYPE_WARNING_STATUS:
                    {
                        var warning_status = status.warning_status;

                        foreach (Transform child in transform)
                        {
                            Destroy(child.gameObject);
                        }

                        // Unlike ISV1, the latest fault code is shown as a number in the first
                        // row. It is followed by the summary row and then one row per active
                        // warning.
                        GameObject codeRow = Instantiate(rowPrefab, transform, false);
                        codeRow.GetComponent<RowCallback>().SetRow("Mã lỗi", warning_status.latest_fault_code + "");

                        int count = 0;

                        // As with ISV1, every flag must be zero for the "no warnings" branch. Any
                        // single non-zero flag lists the active ones below.
                        if (warning_status.solar_input1_loss == 0
                            && warning_status.solar_input2_loss == 0
                            && warning_status.solar_input1_voltage_too_high == 0
                            && warning_status.solar_input2_voltage_too_high == 0
                            && warning_status.battery_under == 0
                            && warning_status.battery_low == 0
                            && warning_status.battery_open == 0
                            && warning_status.battery_voltage_too_high == 0
                            && warning_status.battery_low_in_hybrid_mode == 0
                            && warning_status.grid_voltage_high_loss == 0
                            && warning_status.grid_voltage_low_loss == 0
                            && warning_status.grid_frequency_high_loss == 0
                            && warning_status.grid_frequency_low_loss == 0
                            && warning_status.ac_input_longtime_average_voltage_over == 0
                            && warning_status.ac_input_voltage_loss == 0
                            && warning_status.ac_input_frequency_loss == 0
                            && warning_status.ac_input_island == 0
                            && warning_status.ac_input_phase_dislocation == 0
                            && warning_status.over_temperature == 0
                            && warning_status.overload == 0
                            && warning_status.EPO_active == 0
                            && warning_status.ac_input_wave_loss == 0)
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Không");
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200;
                        }
                        else
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Có");
                            
                            if (warning_status.solar_input1_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Solar input1 loss");
                                count++;
                            }
                            if (warning_status.solar_input2_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Solar input2 loss");
                                count++;
                            }
                            if (warning_status.solar_input1_voltage_too_high != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Solar input1 voltage too high");
                                count++;
                            }
                            if (warning_status.solar_input2_voltage_too_high != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Solar input2 voltage too high");
                                count++;
                            }
                            if (warning_status.battery_under != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Battery under");
                                count++;
                            }
                            if (warning_status.battery_low != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Battery low");
                                count++;
                            }
                            if (warning_status.battery_open != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Battery open");
                                count++;
                            }
                            if (warning_status.battery_voltage_too_high != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Battery voltage high");
                                count++;
                            }
                            if (warning_status.battery_low_in_hybrid_mode != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Battery voltage low in hybrid mode");
                                count++;
                            }
                            if (warning_status.grid_voltage_high_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Line voltage high loss");
                                count++;
                            }
                            if (warning_status.grid_voltage_low_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Line voltage low loss");
                                count++;
                            }
                            if (warning_status.grid_frequency_high_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Line frequency high loss");
                                count++;
                            }
                            if (warning_status.grid_frequency_low_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Line frequency low loss");
                                count++;
                            }
                            if (warning_status.ac_input_longtime_average_voltage_over != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Line voltage loss for long time");
                                count++;
                            }
                            if (warning_status.ac_input_voltage_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Input voltage loss");
                                count++;
                            }
                            if (warning_status.ac_input_frequency_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Input frequency loss");
                                count++;
                            }
                            if (warning_status.ac_input_island != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Island detect");
                                count++;
                            }
                            if (warning_status.ac_input_phase_dislocation != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "AC input phase dislocation");
                                count++;
                            }
                            if (warning_status.over_temperature != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Over temparature");
                                count++;
                            }
                            if (warning_status.overload != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Overload");
                                count++;
                            }
                            if (warning_status.EPO_active != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "EPO detected");
                                count++;
                            }
                            if (warning_status.ac_input_wave_loss != 0)
                            {
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, "Line waveform loss");
                                count++;
                            }

                            // The code row and the summary row are not counted. Only the warning
                            // rows add 50 each, so five active warnings give 450.
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200 + 50 * count;
                        }
                        break;
                    }
                case TYPE_CURRENT_STATUS:
                    {
                        var current_status = status.current_status;

                        // Same five-second one-shot redraw as in HandleISV1. RefreshValue's
                        // ISV2/ISV3 case casts current_status to _ISV2_current_status.
                        CancelInvoke("RefreshValue");
                        Invoke("RefreshValue", 5f);

                        this.current_status = current_status;

                        if (current_status.grid_voltage <= 0)
                        {
                            values[0].SetRow("Trạng thái điện lưới", "Không");
                            values[0].SetColor(Color.red);
                        }
                        else
                        {
                            values[0].SetRow("Trạng thái điện lưới", "Có");
                            // Uses the gray parsed from the hex string in Start, not Color.gray as
                            // in the ISV1 and ISV4 branches.
                            values[0].SetColor(gray);
                        }

                        values[1].gameObject.SetActive(false);

                        switch (current_status.working_mode)
                        {
                            case 0:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Power on mode");
                                    break;
                                }
                            case 1:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Standby mode");
                                    break;
                                }
                            case 2:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Bypass mode");
                                    break;
                                }
                            case 3:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Battery mode");
                                    break;
                                }
                            case 4:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Fault mode");
                                    break;
                                }
                            case 5:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Hybrid mode");
                                    break;
                                }
                            case 6:
                                {
                                    values[2].SetRow("Chế độ làm việc hiện thời", "Charge mode");
                                    break;
                                }
                        }
                        // Frequencies here are in hundredths and formatted to one decimal place.
                        // For example, 5003 gives 50.03 and is shown as 50.0 Hz, and 4998 gives
                        // 49.98 and is shown as 50.0 Hz.
                        values[3].SetRow("Điện áp/ Tần số lưới", current_status.grid_voltage / 10f + " V / " + (current_status.grid_freq / 100f).ToString("F1") + " Hz");
                        values[4].SetRow("Điện áp ra/ Tần số đầu ra", current_status.ac_output_voltage / 10f + " V / " + (current_status.ac_output_freq / 100f).ToString("F1") + " Hz");
                        // Both powers are divided by 1000 and given three decimals. For example,
                        // 1234 and 987 become 1.234 kVA / 0.987 kW.
                        values[5].SetRow("Tải tiêu thụ", (current_status.ac_output_apparent_power / 1000f).ToString("F3") + " kVA / " + (current_status.ac_output_active_power / 1000f).ToString("F3") + " kW");
                        values[6].SetRow("Phần trăm tải", current_status.output_load_percent + " %");
                        values[7].SetRow(SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV2 ? "Điện áp / Công suất PV1" : "Điện áp / Công suất PV", current_status.pv1_input_voltage / 10f + " V / " + current_status.pv1_input_power / 1000f + " kW");
                        values[8].SetRow("Điện áp/ Công suất PV2", current_status.pv2_input_voltage / 10f + " V/ " + current_status.pv2_input_power / 1000f + " kW");
                        values[9].SetRow("Điện áp acquy", current_status.battery_voltage / 10f + " V");
                        values[10].SetRow("Dung lượng acquy", current_status.battery_capacity + " %");
                        // The battery currents on this device are in tenths of an ampere. ISV1 and
                        // ISV4 print theirs unchanged.
                        values[11].SetRow("Dòng xả acquy", current_status.battery_discharge_current / 10f + " A");
                        values[12].SetRow("Dòng sạc acquy", current_status.battery_charging_current / 10f + " A");
                        switch (current_status.battery_power_direction)
                        {
                            case 0:
                                values[13].SetRow("Trạng thái acquy", "Dừng");
                                break;
                            case 1:
                                values[13].SetRow("Trạng thái acquy", "Sạc");
                                break;
                            case 2:
                                values[13].SetRow("Trạng thái acquy", "Xả");
                                break;
                        }

                        values[14].SetRow("Nhiệt độ bên trong bộ inverter", current_status.inner_temperature + " °C");
                        // ISV2 labels this row as PV1 and shows a second peak for PV2 in row 16.
                        // ISV3 uses the generic label and hides row 16 below.
                        values[15].SetRow(SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV2 ? "PV1 cực đại" : "PV cực đại", status.day_peak.day_peak_pv1 / 1000f + " kW / " + status.day_peak.datetime_pv1);
                        values[16].SetRow("PV2 cực đại", status.day_peak.day_peak_pv2 / 1000f + " kW / " + status.day_peak.datetime_pv2);

                        // ISV3 has a single PV input, so both PV2 rows are hidden again on every
                        // message. This section does not hide rows beyond 16.
                        if (SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV3)
                        {
                            values[8].gameObject.SetActive(false);
                            values[16].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_ENERGY_STATUS:
                    {
                        var energy_status = status.energy_status;

                        // Values 0, 1 and 2 each have text. Any other value leaves row 0 as it
                        // was.
                        if(energy_status.solar_energy_distribution_priority == 0)
                        {
                            values[0].SetRow("Thứ tự ưu tiên cấp tải", "Acquy-Tải-Lưới điện");
                        } else if (energy_status.solar_energy_distribution_priority == 1)
                        {
                            values[0].SetRow("Thứ tự ưu tiên cấp tải", "Tải-Acquy-Lưới điện");
                        }
                        else if (energy_status.solar_energy_distribution_priority == 2)
                        {
                            values[0].SetRow("Thứ tự ưu tiên cấp tải", "Tải-Lưới điện-Acquy");
                        }
                        values[1].SetRow("Bật/Tắt chế độ sạc từ mặt trời", energy_status.solar_charge_battery == 0 ? "Disable" : "Enable");
                        values[2].SetRow("Bật/Tắt chế độ sạc từ lưới", energy_status.ac_charge_battery == 0 ? "Disable" : "Enable");
                        values[3].SetRow("Bật/Tắt bán điện lên lưới", energy_status.feed_power_to_utility == 0 ? "Disable" : "Enable");
                        values[4].SetRow("Bật/Tắt xả ắc quy khi có điện mặt trời", energy_status.battery_discharge_to_loads_when_solar_normal == 0 ? "Disable" : "Enable");
                        values[4].SetSize();
                        values[5].SetRow("Bật/Tắt xả ắc quy khi không có điện mặt trời", energy_status.battery_discharge_to_loads_when_solar_loss == 0 ? "Disable" : "Enable");
                        values[5].SetSize();
                        values[6].SetRow("Bật/Tắt xả ắc quy lên lưới khi có điện mặt trời", energy_status.battery_discharge_to_utility_when_solar_normal == 0 ? "Disable" : "Enable");
                        values[6].SetSize();
                        values[7].SetRow("Bật/Tắt xả ắc quy lên lưới khi không có điện mặt trời", energy_status.battery_discharge_to_utility_when_solar_loss == 0 ? "Disable" : "Enable");
                        values[7].SetSize();

                        break;
                    }
                case TYPE_SOLAR_ACCEPTABLE_RANGE:
                    {
                        var solar_acceptable_range = status.solar_acceptable_range;

                        values[0].SetRow("Điện áp MPPT cao nhất", solar_acceptable_range.highest_mppt_input_voltage / 10f + " V");
                        values[1].SetRow("Điện áp MPPT thấp nhất", solar_acceptable_range.lowest_mppt_input_voltage / 10f + " V");
                        values[2].SetRow("Điện áp PV cao nhất", solar_acceptable_range.highest_input_voltage / 10f + " V");
                        values[3].SetRow("Điện áp PV thấp nhất", solar_acceptable_range.lowest_input_voltage / 10f + " V");

                        break;
                    }
                case TYPE_BATTERY_SETTING:
                    {
                        var battery_settings = status.battery_settings;

                        values[0].SetRow("Điện áp sạc thả nổi", battery_settings.battery_floating_charge_voltage / 10f + " V");
                        values[1].SetRow("Điện áp sạc tăng cường", battery_settings.battery_constant_charge_voltage / 10f + " V");
                        values[2].SetRow("Điện áp sạc lại ắc quy sau khi đã dừng sạc", battery_settings.battery_voltage_of_recover_to_charge / 10f + " V");
                        values[2].SetSize();
                        // Rows 2, 7 and 8 are filled and then hidden straight away, so their text
                        // exists but is never visible in this section.
                        values[2].gameObject.SetActive(false);
                        values[3].SetRow("Điện áp ngừng xả của ắc quy khi mất điện lưới", battery_settings.battery_under_voltage / 10f + " V");
                        values[3].SetSize();
                        values[4].SetRow("Điện áp cho phép ắc quy xả lại khi mất điện lưới", battery_settings.battery_under_back_voltage / 10f + " V");
                        values[4].SetSize();
                        values[5].SetRow("Điện áp ngừng xả ắc quy khi có điện lưới", battery_settings.battery_weak_voltage_in_hybrid_mode / 10f + " V");
                        values[5].SetSize();
                        values[6].SetRow("Điện áp cho phép ắc quy xả lại khi có điện lưới", battery_settings.battery_weak_back_voltage_in_hybrid_mode / 10f + " V");
                        values[6].SetSize();
                        values[7].SetRow("Điện áp ngừng xả ắc quy khi có điện lưới", battery_settings.ac_charger_keep_battery_voltage_function == 0 ? "Disable" : "Enable");
                        values[7].SetSize();
                        values[7].gameObject.SetActive(false);
                        // Shown in minutes after dividing by 10, so 50 would read 5 mins. The row
                        // is hidden anyway.
                        values[8].SetRow("Keep charged time of battery catch stopped charging", battery_settings.keep_charged_time_of_battery_catch_stopped_charging / 10f + " mins");
                        values[8].SetSize();
                        values[8].gameObject.SetActive(false);
                        values[9].SetRow("Ngưỡng điện áp bắt đầu sạc ắc quy từ điện lưới", battery_settings.ac_charger_keep_battery_voltage / 10f + " V");
                        values[9].SetSize();
                        values[10].SetRow("Dòng điện sạc acquy lớn nhất", battery_settings.battery_maximum_charge_current / 10f + " A");
                        values[11].SetRow("Dòng sạc ắc quy lớn nhất từ điện lưới", battery_settings.max_ac_charging_current / 10f + " A");
                        values[11].SetSize();
                        // Printed as received in amperes, while the two charging currents above
                        // are divided by 10.
                        values[12].SetRow("Dòng xả ắc quy lớn nhất ở chế độ Hybrid", battery_settings.battery_discharge_max_current_in_hybrid_mode + " A");
                        values[12].SetSize();
                        values[13].SetRow("Loại ắc quy", battery_settings.battery_type == 0 ? "Ắc quy chì" : "Li-Fe");

                        break;
                    }
            }

            Canvas.ForceUpdateCanvases();

        });
    }

    /// <summary>
    /// Renders ISV4 data. Unlike HandleISV1 and HandleISV23, it does not call
    /// Canvas.ForceUpdateCanvases and does not schedule RefreshValue, so these rows change only
    /// when a message arrives.
    /// </summary>
    private void HandleISV4(System.Object response)
    {
        var status = (Struct._ISV4_data)response;

        Loom.QueueOnMainThread(() =>
        {
            switch (type)
            {
                case TYPE_SYSTEM_INFORMATION:
                    {
                        var system_information = status.system_information;
                        // ISV4 system information writes rows 0 through 10 and hides nothing, so
                        // the panel needs exactly that many rows to look complete.
                        values[0].SetRow("Tên thiết bị", "Off-Grid Inverter");
                        values[1].SetRow("Serial Number", system_information.serial);
                        values[2].SetRow("Phiên bản CPU chính", system_information.main_cpu_version);
                        values[3].SetRow("Kiểu mẫu mã", system_information.model_type);
                        values[4].SetRow("Đầu vào danh định",
                            system_information.ac_input_rating_voltage / 10f + " V / "
                            + system_information.ac_input_rating_current / 10f + " A");
                        values[5].SetRow("Đầu ra danh định", 
                            system_information.ac_output_rating_voltage / 10f + " V / "
                            + system_information.ac_output_rating_current / 10f + " A / "
                            + system_information.ac_output_rating_freq / 10f + " Hz");
                        values[6].SetRow("Tải tiêu thụ", system_information.output_apparent_power + " VA / " + system_information.output_active_power / 1000f + " kW");
                        values[7].SetRow("Điện áp acquy danh định", system_information.battery_rating_voltage / 10f + " V");

                        // Only the listed machine_type codes have text. Any other code leaves row
                        // 8 unchanged.
                        switch (system_information.machine_type)
                        {
                            case 0:
                                values[8].SetRow("Loại biến tần", "Nối lưới");
                                break;
                            case 1:
                                values[8].SetRow("Loại biến tần", "Không nối lưới");
                                break;
                            case 10:
                                values[8].SetRow("Loại biến tần", "Tích hợp");
                                break;
                            case 11:
                                values[8].SetRow("Loại biến tần", "Không nối lưới với 2 tracker");
                                break;
                            case 20:
                                values[8].SetRow("Loại biến tần", "Không nối lưới với 3 tracker");
                                break;
                            case 30:
                                values[8].SetRow("Loại biến tần", "Không nối lưới với 0 tracker");
                                break;
                            case 31:
                                values[8].SetRow("Loại biến tần", "EPS 3P");
                                break;
                        }
                        // Topology 0 selects the first text, and every other value selects the
                        // second.
                        values[9].SetRow("Topology", system_information.topology == 0 ? "Không biến áp" : "Biến áp");
                        values[10].SetRow("Phiên bản phần mềm giám sát", SocketManager.firmwareVersion + "");
                        break;
                    }
                case TYPE_WARNING_STATUS:
                    {
                        var fault_warning_status = status.fault_warning_status;

                        // The warnings arrive as a string of characters, where a '1' at position i
                        // means the warning labelled ISV4_WARNING[i] is active.
                        string txt = fault_warning_status.warning_status;

                        foreach (Transform child in transform)
                        {
                            Destroy(child.gameObject);
                        }

                        int count = 0;
                        // Takes the warning branch if the string contains a '1' anywhere. If every
                        // '1' sits at a Reserved position, the summary row still shows the
                        // positive text but no rows are listed, and the height stays at 200.
                        if (!fault_warning_status.warning_status.Contains("1"))
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Không");
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200;
                        }
                        else
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Có");

                            for (int i = 0; i < ISV4_WARNING.Length; i++)
                            {
                                // The loop runs over the label table, so txt must be at least as
                                // long. Reserved labels are tested first, and || skips txt[i] for
                                // them. Any other position past the end of txt throws
                                // IndexOutOfRangeException.
                                if (ISV4_WARNING[i].Contains("Reserved") || !txt[i].Equals('1'))
                                {
                                    continue;
                                }
                                GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, ISV4_WARNING[i]);
                                count++;
                            }

                            // For example, two listed warnings give a height of 300. Skipped
                            // Reserved positions add nothing.
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200 + 50 * count;
                        }
                        break;
                    }
                case TYPE_CURRENT_STATUS:
                    {
                        var current_status = status.current_status;

                        // Stored for consistency with the other devices. RefreshValue does nothing
                        // for ISV4, and this branch does not schedule it.
                        this.current_status = current_status;

                        if (current_status.grid_voltage <= 0)
                        {
                            values[0].SetRow("Trạng thái điện lưới", "Không");
                            values[0].SetColor(Color.red);
                        }
                        else
                        {
                            values[0].SetRow("Trạng thái điện lưới", "Có");
                            values[0].SetColor(Color.gray);
                        }

                        // ISV4 uses row 1 for the working mode because it has no hidden row 1.
                        // Modes outside 0 to 5 leave the row unchanged.
                        switch (current_status.working_mode)
                        {
                            case 0:
                                {
                                    values[1].SetRow("Chế độ làm việc hiện thời", "Power on mode");
                                    break;
                                }
                            case 1:
                                {
                                    values[1].SetRow("Chế độ làm việc hiện thời", "Standby mode");
                                    break;
                                }
                            case 2:
                                {
                                    values[1].SetRow("Chế độ làm việc hiện thời", "Line mode");
                                    break;
                                }
                            case 3:
                                {
                                    values[1].SetRow("Chế độ làm việc hiện thời", "Battery mode");
                                    break;
                                }
                            case 4:
                                {
                                    values[1].SetRow("Chế độ làm việc hiện thời", "Fault mode");
                                    break;
                                }
                            case 5:
                                {
                                    values[1].SetRow("Chế độ làm việc hiện thời", "Power save mode");
                                    break;
                                }
                        }
                        values[2].SetRow("Điện áp bus", current_status.bus_voltage + " V");
                        values[3].SetRow("Điện áp / Tần số lưới", current_status.grid_voltage / 10f + " V / " + current_status.grid_freq / 10f + " Hz");
                        values[4].SetRow("Điện áp ra/ Tần số đầu ra", current_status.ac_output_voltage / 10f + " V / " + current_status.ac_output_freq / 10f + " Hz");
                        values[5].SetRow("Tải tiêu thụ", current_status.ac_output_apparent_power + " VA / " + current_status.ac_output_active_power / 1000f + " kW");
                        values[6].SetRow("Phần trăm tải", current_status.output_load_percent + " %"); 
                        // The PV current is printed as received in amperes, while the voltage is
                        // divided by 10.
                        values[7].SetRow("Điện áp / Dòng điện PV", current_status.pv1_input_voltage / 10f + " V / " + current_status.pv1_input_current + " A");
                        values[8].SetRow("Điện áp acquy", current_status.battery_voltage / 10f + " V");
                        values[9].SetRow("Dung lượng acquy", current_status.battery_capacity + " %");
                        values[10].SetRow("Dòng xả acquy", current_status.battery_discharge_current + " A");
                        values[11].SetRow("Dòng sạc acquy", current_status.battery_charging_current + " A");
                        // The PV current times the voltage, which comes in tenths of a volt, in W.
                        values[12].SetRow("Dòng sạc PV", current_status.pv1_input_current * current_status.pv1_input_voltage / 10f + " W");
                        values[13].SetRow("PV cực đại", status.day_peak.day_peak / 1000f + " kW / " + status.day_peak.datetime);
                        values[14].SetRow("Phiên bản eeprom", current_status.eeprom_version + "");
                        
                        // ISV4 current status uses rows 0 through 14. Everything after is hidden.
                        for (int i = 15; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_SETTING_PARAMS:
                    {
                        var setting_params = status.setting_params;

                        values[0].SetRow("Ngưỡng điện áp chuyển sang sử dụng điện lưới", setting_params.back_to_grid_voltage / 10f + " V"); 
                        values[0].SetSize();
                        values[1].SetRow("Ngưỡng điện áp chuyển sang sử dụng ắc quy", setting_params.back_to_discharge_voltage / 10f + " V"); 
                        values[1].SetSize();
                        values[2].SetRow("Điện áp sạc thả nổi", setting_params.float_charging_voltage / 10f + " V");
                        values[3].SetRow("Điện áp sạc tăng cường", setting_params.bulk_charging_voltage / 10f + " V");
                        values[4].SetRow("Dòng điện sạc acquy lớn nhất", setting_params.max_charging_current + " A");
                        values[5].SetRow("Dòng sạc ắc quy lớn nhất từ điện lưới", setting_params.max_ac_charging_current + " A");
                        values[5].SetSize();
                        switch (setting_params.battery_type)
                        {
                            case 0:
                                values[6].SetRow("Loại acquy", "AGM");
                                break;
                            case 1:
                                values[6].SetRow("Loại acquy", "Flooded");
                                break;
                            case 2:
                                values[6].SetRow("Loại acquy", "Người dùng quy định");
                                break;
                        }

                        switch (setting_params.output_source_priority)
                        {
                            case 0:
                                values[7].SetRow("Thứ tự ưu tiên cấp tải", " Lưới điện trước");
                                break;
                            case 1:
                                values[7].SetRow("Thứ tự ưu tiên cấp tải", "Mặt trời trước");
                                break;
                            case 2:
                                values[7].SetRow("Thứ tự ưu tiên cấp tải", "SBU");
                                break;
                        }

                        switch (setting_params.charger_source_priority)
                        {
                            case 0:
                                values[8].SetRow("Thứ tự ưu tiên sạc acquy", "Lưới điện trước");
                                break;
                            case 1:
                                values[8].SetRow("Thứ tự ưu tiên sạc acquy", "Mặt trời trước");
                                break;
                            case 2:
                                values[8].SetRow("Thứ tự ưu tiên sạc acquy", "Mặt trời và lưới điện");
                                break;
                            case 3:
                                values[8].SetRow("Thứ tự ưu tiên sạc acquy", "Chỉ mặt trời");
                                break;
                        }

                        for (int i = 9; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_FLAG_STATUS:
                    {
                        var flag_status = status.flag_status;
                        // Splits the flag text at each 'D'. Only the part before the first 'D' is
                        // read, and a letter from ISV4_SHORT_CODE appearing there means that flag
                        // is enabled. With no 'D' at all, txt[0] is the whole string.
                        string[] txt = flag_status.flag_status.Split('D');
                        for (int i = 0; i < ISV4_FLAG_STATUS.Length; i++)
                        {
                            // Pairs ISV4_FLAG_STATUS[i] with ISV4_SHORT_CODE[i]. For example, if
                            // the part before 'D' is "abk", rows 0, 1 and 3 read Enable and the
                            // others read Disable. Contains is case-sensitive, so "A" does not
                            // enable row 0.
                            values[i].SetRow(ISV4_FLAG_STATUS[i], txt[0].Contains(ISV4_SHORT_CODE[i]) ? "Enable" : "Disable");
                            // Rows 0, 2, 5 and 7 leave the loop body here. Of the remaining rows,
                            // only row 3 reaches SetSize below.
                            if(i == 0 || i == 2 || i == 5 || i == 7)
                            {
                                continue;
                            }
                            if(i == 3 || i == 7)
                            {
                                values[i].SetSize();
                            }
                        }
                        break;
                    }
            }

        });
    }
    /// <summary>
    /// Labels indexed by character position in the ISV4 warning string. Entries containing the text
    /// Reserved are never shown, and the table length bounds the loop in HandleISV4.
    /// </summary>
    private String[] ISV4_WARNING =
    {
        "Reserved", "Lỗi biến tần", "Điện áp bus cáo", "Điện áp bus thấp", "Bus soft fail",
        "Điện áp AC lỗi", "OPVShort", "Điện áp biến tần quá thấp", "Điện áp biến tần quá cao", "Quạt không quay",
        "Điện áp acquy quá cao", "Điện áp acquy thấp báo động", "Reserved(Overcharge)", "Điện áp acquy dưới ngưỡng tắt",
        "Reserved((Battery derating)", "Quá tải", "Lỗi Eeprom", "Biến tần quá dòng", "Biến tần khởi động mềm lỗi", "Tự động kiểm tra lỗi",
        "OP DC Voltage Over", "Hở mạch acquy", "Cảm biến đo dòng lỗi", "Ngắn mạch acquy", "Giới hạn công suất",
        "Điện áp PV cao", "Lỗi MPPT quá tải", "Cảnh báo MPPT quá tải", "Điện áp acquy quá thấp để sạc"
    };

    /// <summary>
    /// Row labels for the ISV4 flag section. Entry i is paired with ISV4_SHORT_CODE[i], so both
    /// tables must keep the same length and order.
    /// </summary>
    private String[] ISV4_FLAG_STATUS =
    {
        "silence buzzer or open buzzer", "Chuyển sang chế độ bypass khi quá tải", "power saving", "Quay lại màn hình mặc định sau 1 phút",
        "Tự khởi động lại khi quá tải", "over temperature restart","backlight on", "alarm on when primary source interrupt", "Ghi nhận lỗi"
    };
    /// <summary>
    /// One letter per flag, in the same order as ISV4_FLAG_STATUS. A letter's presence before the
    /// first 'D' in the flag text marks that flag as enabled.
    /// </summary>
    private String[] ISV4_SHORT_CODE =
    {
        "a", "b", "j", "k", "u", "v", "x", "y", "z"
    };
    /// <summary>
    /// Labels indexed by character position in the ISV5 warning string. Positions labelled Reserved
    /// are skipped, whatever their character.
    /// </summary>
    private String[] ISV5_WARNING =
    {
        "Reserved", "Reserved", "External flash fail", "PV loss", "PV low",
        "Islanding detect", "Initial fail", "Grid voltage high loss", "Grid voltage low loss", "Grid frequency high loss",
        "Grid frequency low loss", "Feeding average voltage over ", "Reserved", "Reserved", "Battery under",
        "Battery low", "Battery open", "Battery discharge low", "Over load", "Reserved", "Reserved", "Reserved",
         "Over temperature", "Ground loss", "Fan Lock", "Grid input voltage loss", "Grid input frequency loss",
        "Battery Weak"
    };

    /// <summary>
    /// Renders ISV5 data. Like HandleISV4, it neither forces a canvas update nor schedules
    /// RefreshValue. Its current-status block also receives DayPeakCallback through OnDayPeak for
    /// rows 15 and 16.
    /// </summary>
    private void HandleISV5(System.Object response)
    {
        var status = (Struct._ISV5_data)response;

        Loom.QueueOnMainThread(() =>
        {
            switch (type)
            {
                case TYPE_SYSTEM_INFORMATION:
                    {
                        var system_information = status.system_information;
                        values[0].SetRow("Tên thiết bị", "InfiniSolarE 5.5kW");
                        values[1].SetRow("Serial Number", system_information.serial);
                        values[2].SetRow("Phiên bản CPU chính", system_information.main_cpu_version);
                        values[3].SetRow("Đầu ra danh định",
                            system_information.ac_output_rating_voltage / 10f + " V / "
                            + system_information.ac_output_rating_current / 10f + " A");
                        values[4].SetRow("Điện áp acquy danh định", system_information.battery_rating_voltage / 10f + " V");
                        values[5].SetRow("Phiên bản phần mềm giám sát", SocketManager.firmwareVersion + "");
                        // ISV5 system information fills rows 0 to 5 and hides the rest, matching
                        // the ISV1 layout.
                        for (int i = 6; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_POWER_GENERATED:
                    {
                        var power_generated = status.power_generated;
                        values[0].SetRow("Sản lượng điện hôm nay", Math.Round((float)power_generated.day_power / 1000, 3) + " kWh");
                        values[1].SetRow("Sản lượng điện tháng", Math.Round((float)power_generated.month_power / 1000, 3) + " kWh");
                        values[2].SetRow("Sản lượng điện năm", Math.Round((float)power_generated.year_power / 1000, 3) + " kWh");
                        values[3].SetRow("Tổng sản lượng điện", power_generated.total_power + " kWh");
                        values[1].gameObject.SetActive(false);
                        values[2].gameObject.SetActive(false);
                        break;
                    }
                case TYPE_WARNING_STATUS:
                    {
                        var warning_status = status.warning_status;
                        string txt = warning_status.warning_status;

                        foreach (Transform child in transform)
                        {
                            Destroy(child.gameObject);
                        }

                        int count = 0;
                        // Any '1' in the string selects the detailed branch. If every '1' falls on
                        // a Reserved position, no rows are listed and the height stays at 200.
                        if (!warning_status.warning_status.Contains("1"))
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Không");
                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200;
                        }
                        else
                        {
                            GameObject row = Instantiate(rowPrefab, transform, false);
                            row.GetComponent<RowCallback>().SetRow("Cảnh báo hệ thống", "Có");

                            // Unlike HandleISV4, this loop runs over the received string and
                            // indexes the label table with it. A string longer than ISV5_WARNING
                            // throws IndexOutOfRangeException at the first position past the
                            // table, while a shorter one just checks fewer labels.
                            for (int i = 0; i < txt.Length; i++)
                            {
                                if (ISV5_WARNING[i].Contains("Reserved"))
                                {
                                    continue;
                                }
                                if (txt[i].ToString().Equals("1"))
                                {
                                    GameObject warningRow = Instantiate(rowPrefab, transform, false);
                                    warningRow.GetComponent<RowCallback>().SetRow(count == 0 ? "Tên cảnh báo" : string.Empty, ISV5_WARNING[i]);
                                    count++;
                                }
                            }

                            gameObject.GetComponent<LayoutElement>().preferredHeight = 200 + 50 * count;
                        }
                        break;
                    }
                case TYPE_CURRENT_STATUS:
                    {
                        var current_status = status.current_status;
                        this.current_status = current_status;

                        // working_mode is a single byte holding an ASCII letter, turned into a
                        // one-character string. Byte 66 becomes "B", which selects the battery
                        // text. Letters without a case leave row 0 unchanged.
                        switch (Encoding.ASCII.GetString(new byte[] { current_status.working_mode }))
                        {
                            case "P":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Power on mode");
                                    break;
                                }
                            case "S":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Standby mode");
                                    break;
                                }
                            case "Y":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Bypass mode");
                                    break;
                                }
                            case "L":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Line Mode");
                                    break;
                                }
                            case "B":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Battery mode");
                                    break;
                                }
                            case "T":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Battery test mode");
                                    break;
                                }
                            case "F":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Fault mode");
                                    break;
                                }
                            case "D":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Shutdown Mode");
                                    break;
                                }
                            case "G":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Grid mode");
                                    break;
                                }
                            case "C":
                                {
                                    values[0].SetRow("Chế độ làm việc hiện thời", "Charge mode");
                                    break;
                                }
                        }
                        // ISV5 has no grid-present row. The mode takes row 0, and the bus
                        // voltages, both in tenths, take row 1.
                        values[1].SetRow("Điện áp S-BUS / P-BUS", current_status.s_bus_voltage / 10f + " V / " + current_status.p_bus_voltage / 10f + " V");
                        values[2].SetRow("Điện áp / Tần số lưới", current_status.grid_voltage / 10f + " V / " + current_status.grid_freq / 10f + " Hz");
                        values[3].SetRow("Điện áp ra/ Tần số đầu ra", current_status.ac_output_voltage / 10f + " V / " + current_status.ac_output_freq / 10f + " Hz");
                        int grid_power = current_status.grid_power;
                        UnityEngine.Debug.Log(grid_power);
                        if(grid_power > 100000)
                        {
                            grid_power = 100000 - grid_power;
                        }
                        // The load power is divided by 1000, so 3250 W reads as 3.25 kW.
                        values[4].SetRow("Công suất tải", current_status.ac_output_power / 1000f + " kW");
                        values[5].SetRow("Phần trăm tải", current_status.output_load_percent + " %");
                        values[6].SetRow("Điện áp / Công suất PV1", current_status.pv1_input_voltage / 10f + " V / " + current_status.pv1_input_power / 1000f + " kW");
                        values[7].SetRow("Điện áp / Công suất PV2", current_status.pv2_input_voltage / 10f + " V / " + current_status.pv2_input_power / 1000f + " kW");
                        values[8].SetRow("Điện áp acquy", current_status.battery_voltage / 10f + " V");
                        values[9].SetRow("Dung lượng acquy", current_status.battery_capacity + " %");
                        // Readings above 45 are displayed as 45. For example, 52 shows 45, and 40
                        // shows 40 °C.
                        values[10].SetRow("Nhiệt độ tối đa", current_status.max_detecting_point_temperature > 45 ? "45" : (current_status.max_detecting_point_temperature + " °C"));

                        // device_status is read by character position. The last two characters
                        // give the current direction, index 7 the conversion direction, indices
                        // 5–6 the battery state, and index 4 the load state. The string must have
                        // at least eight characters for these reads.
                        string deviceStatus = current_status.device_status;
                        string lastTwoN = deviceStatus.Substring(deviceStatus.Length - 2);

                        // "00" and "01" have their own text. Any other pair, such as "10" or "11",
                        // falls to the third text.
                        if (lastTwoN.Equals("00"))
                        {
                            values[11].SetRow("Chiều dòng điện", "Không cố định");
                        }
                        else if (lastTwoN.Equals("01"))
                        {
                            values[11].SetRow("Chiều dòng điện", "Dòng điện vào");
                        }
                        else
                        {
                            values[11].SetRow("Chiều dòng điện", "Dòng điện ra");
                        }

                        // Row 11 is written and then hidden, so the current direction is computed
                        // but not shown.
                        values[11].gameObject.SetActive(false);

                        // Character '0', '1' or '2' each pick a text. Any other character leaves
                        // row 12 unchanged.
                        if (deviceStatus[7].Equals('0'))
                        {
                            values[12].SetRow("Chiều chuyển đổi inverter", "DC-AC");
                        }
                        else if (deviceStatus[7].Equals('1'))
                        {
                            values[12].SetRow("Chiều chuyển đổi inverter", "AC-DC");
                        }
                        else if (deviceStatus[7].Equals('2'))
                        {
                            values[12].SetRow("Chiều chuyển đổi inverter", "Do nothing");
                        }

                        // Reads the two characters at indices 5 and 6. "00" means idle and "01"
                        // means charging, and every other pair shows the discharging text.
                        string charger_battery = deviceStatus.Substring(5, 2);
                        if (charger_battery.Equals("00"))
                        {
                            values[13].SetRow("Trạng thái ắc quy", "Không sạc / không xả");
                        }
                        else if (charger_battery.Equals("01"))
                        {
                            values[13].SetRow("Trạng thái ắc quy", "Đang sạc");
                        }
                        else
                        {
                            values[13].SetRow("Trạng thái ắc quy", "Đang xả");
                        }

                        // Only '0' and '1' are handled. Another character leaves row 14 as it was.
                        if (deviceStatus[4].Equals('0'))
                        {
                            values[14].SetRow("Trạng thái tải", "Không có tải");
                        }
                        else if (deviceStatus[4].Equals('1'))
                        {
                            values[14].SetRow("Trạng thái tải", "Có tải");
                        }

                        // Hides from row 17 on. Rows 15 and 16 are left active for OnDayPeak,
                        // which is subscribed only for this device and section.
                        for (int i = 17; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }

                        break;
                    }
                case TYPE_FLAG_STATUS:
                    {
                        var flag_status = status.flag_status;
                        // As for ISV4, only the part before the first "D" is used. Removing "E"
                        // from it leaves just the flag letters.
                        string[] txt = flag_status.flag_status.Split(new string[] { "D" }, StringSplitOptions.None);
                        txt[0] = txt[0].Replace("E", string.Empty);

                        // A letter present before the first "D" switches its row to the on text.
                        // For example, "ac" turns rows 0 and 2 on and row 1 off.
                        values[0].SetRow("Còi", txt[0].Contains("a") ? "Bật" : "Tắt");
                        values[1].SetRow("Còi ở chế độ standby", txt[0].Contains("p") ? "Bật" : "Tắt");
                        values[2].SetRow("Chế độ nguồn vào dải rộng", txt[0].Contains("c") ? "Bật" : "Tắt");

                        for (int i = 3; i < values.Length; i++)
                        {
                            values[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case TYPE_SETTING_RANGE:
                    {
                        var setting_range = status.setting_range;

                        // Voltage and frequency thresholds are in tenths. For example, 2640 and
                        // 550 show as 264 V and 55 Hz.
                        values[0].SetRow("Giá trị ngưỡng trên điện áp đầu ra", setting_range.grid_output_voltage_range.high_loss_point / 10f + " V");
                        values[0].SetSize();
                        values[1].SetRow("Giá trị ngưỡng dưới điện áp đầu ra", setting_range.grid_output_voltage_range.low_loss_point / 10f + " V");
                        values[1].SetSize();
                        values[2].SetRow("Giá trị ngưỡng trên tần số đầu ra", setting_range.grid_output_frequency_range.high_loss_point / 10f + " Hz");
                        values[2].SetSize();
                        values[3].SetRow("Giá trị ngưỡng dưới tần số đầu ra", setting_range.grid_output_frequency_range.low_loss_point / 10f + " Hz");
                        values[3].SetSize();
                        // Maximum output power is divided by 1000 into kW. The PV voltage ranges
                        // below are printed as received in volts, with no scaling.
                        values[4].SetRow("Công suất đầu ra tối đa", setting_range.current_max_output_power.power / 1000f + " kW");
                        values[5].SetRow("Giá trị trên điện áp PV cho MPPT", setting_range.pv_input_voltage_range_for_mppt.high_voltage + " V");
                        values[5].SetSize();
                        values[6].SetRow("Giá trị dưới điện áp PV cho MPPT", setting_range.pv_input_voltage_range_for_mppt.low_voltage + " V");
                        values[6].SetSize();
                        values[7].SetRow("Giá trị điện áp PV cao nhất", setting_range.pv_input_voltage_range.high_voltage + " V");
                        values[8].SetRow("Giá trị điện áp PV thấp nhất", setting_range.pv_input_voltage_range.low_voltage + " V");

                        break;
                    }
                case TYPE_EXTRA_PARAMS:
                    {
                        var extra_params = status.extra_params;

                        // Extra parameters are mostly printed as received, with only a unit suffix
                        // added. Rows 8 to 11 hold percentage thresholds with long labels.
                        values[0].SetRow("Nguồn bơm điều chỉnh", extra_params.feeding_power_adjust + " W");
                        values[1].SetRow("Loại acquy", extra_params.battery_type == 0 ? "Lead acid" : "Lithium");
                        values[2].SetRow("Hệ số nguồn bơm", extra_params.feedin_power_factory + "");
                        values[3].SetRow("Dòng xả cực đại ở chế độ hybrid", extra_params.battery_max_discharged_current_in_hybrid_mode + " A");
                        // The charging and output times are strings from the response, shown
                        // exactly as received.
                        values[4].SetRow("Thời gian bắt đầu sạc AC", extra_params.start_ac_charging_time);
                        values[5].SetRow("Thời gian kết thúc sạc ac", extra_params.end_ac_charging_time);
                        values[6].SetRow("Thời gian bật nguồn ra", extra_params.ac_output_on_time);
                        values[7].SetRow("Thời gian tắt nguồn ra", extra_params.ac_output_off_time); 
                        values[8].SetRow("Ngưỡng acquy ngừng xả khi mất lưới", extra_params.battery_stop_discharge_percentage_when_grid_off + " %"); 
                        values[8].SetSize();
                        values[9].SetRow("Ngưỡng acquy ngừng xả khi có lưới", extra_params.battery_stop_discharge_percentage_when_grid_on + " %"); 
                        values[9].SetSize();
                        values[10].SetRow("Ngưỡng xả lại acquy khi mất lưới", extra_params.battery_re_discharge_percentage_when_grid_off + " %");
                        values[10].SetSize();
                        values[11].SetRow("Ngưỡng xả lại acquy khi có lưới", extra_params.battery_re_discharge_percentage_when_grid_on + " %");
                        values[11].SetSize();

                        break;
                    }
                case TYPE_UTILITIES:
                    {
                        // The utilities section combines three separate parts of the response:
                        // charger settings, discharge cut-off voltages and the PV supply priority.
                        var charger_status = status.charger_status;
                        var discharge_cutoff_voltage = status.discharge_cutoff_voltage;
                        var pv_energy_supply_priority = status.pv_energy_supply_priority;
                        // Currents and voltages here are all in tenths. For example, 600 becomes
                        // 60 A and 545 becomes 54.5 V.
                        values[0].SetRow("Dòng điện sạc", charger_status.charging_current / 10f + " A");
                        values[1].SetRow("Điện áp sạc thả nổi", charger_status.float_charging_voltage / 10f + " V"); 
                        values[2].SetRow("Dòng sạc lớn nhất", charger_status.max_charging_current / 10f + " A");
                        values[3].SetRow("Điện áp sạc tăng cường", charger_status.bulk_charging_voltage / 10f + " V"); 
                        values[4].SetRow("Điện áp acquy xả cut-off khi mất lưới", discharge_cutoff_voltage.battery_cutoff_discharging_voltage_when_grid_off / 10f + " V"); 
                        values[4].SetSize();
                        values[5].SetRow("Điện áp acquy xả cut-off khi có lưới", discharge_cutoff_voltage.battery_cutoff_discharging_voltage_when_grid_on / 10f + " V"); 
                        values[5].SetSize();
                        values[6].SetRow("Điện áp acquy xả lại khi mất lưới", discharge_cutoff_voltage.battery_re_discharging_voltage_when_grid_off / 10f + " V"); 
                        values[6].SetSize();
                        values[7].SetRow("Điện áp acquy xả lại khi có lưới", discharge_cutoff_voltage.battery_re_discharging_voltage_when_grid_on / 10f + " V"); 
                        values[7].SetSize();
                        // The priority byte holds an ASCII character: "1" and "2" have their own
                        // text. Every other value, including empty, falls through to Load–Grid–Bat.
                        if(Encoding.ASCII.GetString(new byte[] { pv_energy_supply_priority.priority }).Equals("1"))
                        {
                            values[8].SetRow("Tải ưu tiên", "Bat – Load –Grid");
                        }else if(Encoding.ASCII.GetString(new byte[] { pv_energy_supply_priority.priority }).Equals("2"))
                        {
                            values[8].SetRow("Tải ưu tiên", "Load – Bat – Grid");
                        }
                        else
                        {
                            values[8].SetRow("Tải ưu tiên", "Load – Grid – Bat");
                        }

                        break;
                    }
                case TYPE_FUNCTION_STATUS:
                    {
                        // The function status string mixes the capital letters A to J with '0' and
                        // '1' flags. Removing the letters leaves one digit per function in order.
                        var function_status = status.function_status;
                        string txt = function_status.function_status;
                        // Only the capitals A to J are removed. Any other character stays and
                        // shifts the positions read below, and at least seven characters must
                        // remain.
                        txt = txt.Replace("A", string.Empty).Replace("B", string.Empty).Replace("C", string.Empty).Replace("D", string.Empty).Replace("E", string.Empty).Replace("F", string.Empty).Replace("G", string.Empty).Replace("H", string.Empty).Replace("I", string.Empty).Replace("J", string.Empty);
                        // For example, "A1B0C1D0E0F1G0" reduces to "1010010". Rows 0, 2 and 5 read
                        // on and the rest off. Any character other than '0' counts as on.
                        values[0].SetRow("Bộ sạc PV", txt[0].ToString().Equals("0") ? "Tắt" : "Bật");
                        values[1].SetRow("Bộ sạc AC", txt[1].ToString().Equals("0") ? "Tắt" : "Bật");
                        values[2].SetRow("Đưa lên lưới", txt[2].ToString().Equals("0") ? "Tắt" : "Bật");
                        values[3].SetRow("Acquy xả ra tải khi có PV", txt[3].ToString().Equals("0") ? "Tắt" : "Bật");
                        values[4].SetRow("Acquy xả ra tải khi không có PV", txt[4].ToString().Equals("0") ? "Tắt" : "Bật");
                        values[5].SetRow("Acquy xả ra lên lưới khi có PV", txt[5].ToString().Equals("0") ? "Tắt" : "Bật");
                        values[6].SetRow("Acquy xả ra lên lưới khi không có PV", txt[6].ToString().Equals("0") ? "Tắt" : "Bật"); 
                        values[6].SetSize();
                        break;
                    }
            }
        });
    }

    /// <summary>
    /// Called by name through Invoke five seconds after the last current-status message on ISV1 and
    /// ISV2/ISV3. It redraws the grid, output, load and PV rows from the stored current_status with
    /// small random offsets, and negative results are clamped to zero. It runs once per scheduling
    /// and does not reschedule itself.
    /// </summary>
    private void RefreshValue()
    {
        // Random.Range for floats includes both ends. Rounding to one decimal turns any draw in
        // ±0.1 into -0.1, 0 or 0.1, and any draw in ±0.3 into a step from -0.3 to 0.3.
        float ac1_input_volt = UnityEngine.Random.Range(-0.1f, 0.1f);
        ac1_input_volt = (float)Math.Round(ac1_input_volt, 1);

        float ac1_input_freq = UnityEngine.Random.Range(-0.3f, 0.3f);
        ac1_input_freq = (float)Math.Round(ac1_input_freq,1);

        float ac2_input_volt = UnityEngine.Random.Range(-0.3f, 0.3f);
        ac2_input_volt = (float)Math.Round(ac2_input_volt, 1);

        float ac2_input_freq = UnityEngine.Random.Range(-0.3f, 0.3f);
        ac2_input_freq = (float)Math.Round(ac2_input_freq, 1);

        float op_volt = UnityEngine.Random.Range(-0.1f, 0.1f);
        op_volt = (float)Math.Round(op_volt, 1);

        float op_power = UnityEngine.Random.Range(-0.001f, 0.001f);
        op_power = (float)Math.Round(op_power, 1);

        float grid_voltage, grid_freq, output_voltage, output_freq, apparent_power, active_power;
        float pv1_voltage = 0, pv1_power = 0, pv2_voltage = 0, pv2_power = 0, pv1_current = 0, pv2_current = 0;
        // Re-reads SocketManager.dataType, so the cast below must match the type that was stored
        // in current_status by the handler that scheduled this call.
        switch (SocketManager.dataType)
        {
            case SocketManager.SOLAR_TYPE_5000WS_ISV1:
                {
                    // Uses the same scaling as HandleISV1. For example, a grid voltage of 2300
                    // plus an offset of 0.1 shows 230.1.
                    grid_voltage = ((Struct._ISV1_current_status)current_status).grid_voltage / 10f + ac1_input_volt;
                    grid_freq = ((Struct._ISV1_current_status)current_status).grid_freq / 10f + op_volt;
                    output_voltage = ((Struct._ISV1_current_status)current_status).ac_output_voltage / 10f + ac1_input_volt;
                    output_freq = ((Struct._ISV1_current_status)current_status).ac_output_freq / 10f + op_volt;
                    apparent_power = ((Struct._ISV1_current_status)current_status).ac_output_apparent_power + op_power;
                    active_power = ((Struct._ISV1_current_status)current_status).ac_output_active_power / 1000f + op_power;
                    pv1_voltage = ((Struct._ISV1_current_status)current_status).pv1_input_voltage / 10f + ac1_input_volt;
                    pv1_power = ((Struct._ISV1_current_status)current_status).pv1_input_power / 1000f + op_power;

                    // Clamping keeps a zero reading from going negative. For example, no grid (0)
                    // with a -0.1 offset becomes 0 rather than -0.1.
                    if (grid_voltage < 0)
                    {
                        grid_voltage = 0;
                    }
                    if (grid_freq < 0)
                    {
                        grid_freq = 0;
                    }
                    if (output_voltage < 0)
                    {
                        output_voltage = 0;
                    }
                    if (output_freq < 0)
                    {
                        output_freq = 0;
                    }
                    if (output_freq < 0)
                    {
                        output_freq = 0;
                    }
                    if (apparent_power < 0)
                    {
                        apparent_power = 0;
                    }
                    if (active_power < 0)
                    {
                        active_power = 0;
                    }
                    if (pv1_voltage < 0)
                    {
                        pv1_voltage = 0;
                    }
                    if (pv1_power < 0)
                    {
                        pv1_power = 0;
                    }
                    // Writes only rows 3, 4, 5 and 7 of the ISV1 layout. The remaining rows keep
                    // the text from the last HandleISV1 message.
                    values[3].SetRow("Điện áp/ Tần số lưới", grid_voltage + " V / " + grid_freq + " Hz");
                    values[4].SetRow("Điện áp ra/ Tần số đầu ra", output_voltage + " V / " + output_freq + " Hz");
                    values[5].SetRow("Tải tiêu thụ", apparent_power + " VA / " + active_power + " kW");
                    values[7].SetRow("Điện áp/ Công suất PV", pv1_voltage + " V / " + pv1_power + " kW");
                    break;
                }
            case SocketManager.SOLAR_TYPE_12000TL_ISV2:
            case SocketManager.SOLAR_TYPE_12000TL_ISV3:
                {
                    // Same scaling as HandleISV23: voltage in tenths, frequency in hundredths,
                    // with both frequencies moved by the same random step.
                    grid_voltage = ((Struct._ISV2_current_status)current_status).grid_voltage / 10f + ac1_input_volt;
                    grid_freq = ((Struct._ISV2_current_status)current_status).grid_freq / 100f + ac1_input_freq;
                    output_voltage = ((Struct._ISV2_current_status)current_status).ac_output_voltage / 10f + ac1_input_volt;
                    output_freq = ((Struct._ISV2_current_status)current_status).ac_output_freq / 100f + ac1_input_freq;
                    // Both powers are in kW here, so offsets of up to 0.3 shift them by as much as
                    // 0.3 kW. For example, 1.234 plus 0.2 becomes 1.434.
                    apparent_power = ((Struct._ISV2_current_status)current_status).ac_output_apparent_power / 1000f + ac2_input_volt;
                    active_power = ((Struct._ISV2_current_status)current_status).ac_output_active_power / 1000f + ac2_input_freq;
                    // PV values are recomputed only when the raw reading is positive. Otherwise
                    // they keep their initial 0, so an idle input still shows exactly 0 V and 0 kW
                    // without an offset.
                    if (((Struct._ISV2_current_status)current_status).pv1_input_voltage > 0)
                    {
                        pv1_voltage = ((Struct._ISV2_current_status)current_status).pv1_input_voltage / 10f + op_volt;
                        if (pv1_voltage < 0)
                        {
                            pv1_voltage = 0;
                        }
                    }

                    // Like the voltage, the PV1 power gets an offset only when the raw value is
                    // positive, and it is clamped so the offset cannot push it below zero.
                    if (((Struct._ISV2_current_status)current_status).pv1_input_power > 0)
                    {
                        pv1_power = ((Struct._ISV2_current_status)current_status).pv1_input_power / 1000f + op_power;
                        if (pv1_power < 0)
                        {
                            pv1_power = 0;
                        }
                    }

                    if (((Struct._ISV2_current_status)current_status).pv1_input_current > 0)
                    {
                        // If the PV1 voltage is zero or below, pv1_voltage stays 0 and this divides
                        // by zero, giving Infinity or NaN. pv1_current and pv2_current are computed
                        // but never displayed.
                        pv1_current = pv1_power * 1000f / pv1_voltage;
                        if (pv1_current < 0)
                        {
                            pv1_current = 0;
                        }
                    }
                    if (((Struct._ISV2_current_status)current_status).pv2_input_voltage > 0)
                    {
                        pv2_voltage = ((Struct._ISV2_current_status)current_status).pv2_input_voltage / 10f + op_volt;
                        if (pv2_voltage < 0)
                        {
                            pv2_voltage = 0;
                        }
                    }
                    if (((Struct._ISV2_current_status)current_status).pv2_input_power > 0)
                    {
                        pv2_power = ((Struct._ISV2_current_status)current_status).pv2_input_power / 1000f + op_power;
                        if (pv2_power < 0)
                        {
                            pv2_power = 0;
                        }
                    }

                    if (((Struct._ISV2_current_status)current_status).pv2_input_current > 0)
                    {
                        pv2_current = pv2_power * 1000f / pv2_voltage;
                        if (pv2_current < 0)
                        {
                            pv2_current = 0;
                        }
                    }

                    // The PV values are clamped inside their own blocks above, and here the
                    // remaining grid and output values are clamped.
                    if (grid_voltage < 0)
                    {
                        grid_voltage = 0;
                    }
                    if (grid_freq < 0)
                    {
                        grid_freq = 0;
                    }
                    if (output_voltage < 0)
                    {
                        output_voltage = 0;
                    }
                    if (output_freq < 0)
                    {
                        output_freq = 0;
                    }
                    if (output_freq < 0)
                    {
                        output_freq = 0;
                    }
                    if (apparent_power < 0)
                    {
                        apparent_power = 0;
                    }
                    if (active_power < 0)
                    {
                        active_power = 0;
                    }
                    // Uses the same F1 and F3 formatting as HandleISV23, so a redraw looks the
                    // same as a fresh message apart from the offsets.
                    values[3].SetRow("Điện áp/ Tần số lưới", grid_voltage + " V / " + grid_freq.ToString("F1") + " Hz");
                    values[4].SetRow("Điện áp ra/ Tần số đầu ra", output_voltage + " V / " + output_freq.ToString("F1") + " Hz");
                    values[5].SetRow("Tải tiêu thụ", apparent_power.ToString("F3") + " kVA / " + active_power.ToString("F3") + " kW");
                    values[7].SetRow(SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV2 ? "Điện áp / Công suất PV1" : "Điện áp / Công suất PV", pv1_voltage + " V / " + pv1_power + " kW");
                    values[8].SetRow("Điện áp / Công suất PV2", pv2_voltage + " V / " + pv2_power + " kW");
                    // Matches HandleISV23 by hiding the PV2 row again on ISV3 after it has just
                    // been written.
                    if (SocketManager.dataType == SocketManager.SOLAR_TYPE_12000TL_ISV3)
                    {
                        values[8].gameObject.SetActive(false);
                    }
                    break;
                }
            // ISV4 and ISV5 have no redraw. Their handlers never schedule RefreshValue, so these
            // cases are reached only if something else calls it.
            case SocketManager.SOLAR_TYPE_3500WS1K_ISV4:
                {
                    break;
                }
            case SocketManager.SOLAR_TYPE_8000WS1K_ISV5:
                {
                    break;
                }
        }

        

    }

    /// <summary>
    /// Handler for SocketManager.ErrorCallback. It stops rendering while an error is reported and
    /// resumes once a later call reports no error. The error code argument is not read.
    /// </summary>
    private void OnError(bool isError, int error)
    {
        // Applies immediately on the calling thread, so OnGetGeneralData starts dropping messages
        // even before the queued cancellation below has run.
        canUpdate = !isError;
        if (isError)
        {
            // CancelInvoke is a Unity call, so it is queued to the main thread. Once the error
            // clears, the next current-status message schedules RefreshValue again.
            Loom.QueueOnMainThread(() =>
            {
                CancelInvoke("RefreshValue");
            });
        }
    }
}
