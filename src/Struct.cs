/*
 * Defines fixed byte layouts for a request header, a reply header and the records of the ISV5,
 * ISV4, ISV2 and ISV1 groups, and turns an _ISV5_data value into a byte array. Every struct uses
 * sequential layout with one-byte packing and ANSI strings. Its marshaled image is therefore its
 * fields in declaration order with no padding, and each string takes a fixed inline buffer. Small
 * structs nest inside per-group aggregates such as _ISV5_data, whose image is simply its parts
 * laid end to end. ISV5GetBytes marshals that aggregate through a short-lived unmanaged buffer and
 * hands back a managed copy.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
/// <summary>
/// The record types are nested, so other code names them as Struct._ISV5_data and so on.
/// ISV5GetBytes is an instance method, so calling it needs an instance of this component.
/// </summary>
public class Struct:MonoBehaviour
{
    /// <summary>
    /// Sequential layout with Pack = 1 means the byte image is the fields back to back in this
    /// order: 1 + 2 + 50 + 50 = 103 bytes. Reordering, inserting or retyping a field moves every
    /// later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _message_request_header
    {
        public byte msg_id;//协议编号
        /// <summary>
        /// With one-byte packing this ushort starts at offset 1, unaligned. Like every multi-byte
        /// integer here, it is written in the host's native byte order, because no byte swapping is
        /// done anywhere in this class.
        /// </summary>
        public ushort msg_num;//流水号
        /// <summary>
        /// ByValTStr with CharSet.Ansi reserves a 50-byte inline buffer at one byte per character.
        /// The marshaler writes at most 49 characters plus a terminating zero, so a longer string
        /// is cut short rather than growing the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string str1;//终端id号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string str2;//终端唯一识别码MSC地址
    };

    /// <summary>
    /// 1 + 1 + 1 + 2 = 5 bytes. The field order differs from the request header: msg_num sits at
    /// offset 3 here but at offset 1 there. A reply must therefore be read with this struct, not
    /// with the request layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _message_return_header
    {
        public byte msg_id;//协议编号
        public byte msg_status;
        public byte error_code;//错误编码
        public ushort msg_num;//流水号
    };

    ////////////////////////////逆变器5协议开始//////////////////////////////
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_system_information
    {
        /// <summary>
        /// serial occupies offsets 0–29 and main_cpu_version 30–39, followed by three ushorts, for
        /// 46 bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string serial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string main_cpu_version;
        public ushort ac_output_rating_voltage;
        public ushort ac_output_rating_current;
        public ushort battery_rating_voltage;
    };

    /// <summary>
    /// Four uints give 16 bytes, and each counter can reach 4,294,967,295 before it wraps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_power_generated
    {
        public uint total_power;
        public uint day_power;
        public uint month_power;
        public uint year_power;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_warning_status
    {
        /// <summary>
        /// Warnings travel as one 40-byte text buffer, not as separate per-condition bytes as in
        /// _ISV2_warning_status.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string warning_status;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_flag_status
    {
        /// <summary>
        /// A 20-byte buffer, half the size of the ISV4 flag text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string flag_status;
    }

    /// <summary>
    /// This layout is identical to _ISV5_grid_output_frequency_range, but the two are separate
    /// types. Each is 4 bytes with the high value first, and changing one does not change the
    /// other.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_grid_output_voltage_range
    {
        public ushort high_loss_point;
        public ushort low_loss_point;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_grid_output_frequency_range
    {
        public ushort high_loss_point;
        public ushort low_loss_point;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_current_max_output_power
    {
        public ushort power;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_pv_input_voltage_range_for_mppt
    {
        public ushort high_voltage;
        public ushort low_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_pv_input_voltage_range
    {
        public ushort high_voltage;
        public ushort low_voltage;
    }

    /// <summary>
    /// The nested structs are stored inline with no headers: 4 + 4 + 2 + 4 + 4 = 18 bytes, in the
    /// order their members are declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_setting_range
    {
        public _ISV5_grid_output_voltage_range grid_output_voltage_range;
        public _ISV5_grid_output_frequency_range grid_output_frequency_range;
        public _ISV5_current_max_output_power current_max_output_power;
        public _ISV5_pv_input_voltage_range_for_mppt pv_input_voltage_range_for_mppt;
        public _ISV5_pv_input_voltage_range pv_input_voltage_range;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_temperature
    {
        /// <summary>
        /// Three ushorts, 6 bytes.
        /// </summary>
        public ushort boost_temperature;
        public ushort inverter_temperature;
        public ushort inner_temperature;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_charger_status
    {
        /// <summary>
        /// Four ushorts, 8 bytes.
        /// </summary>
        public ushort charging_current;
        public ushort float_charging_voltage;
        public ushort max_charging_current;
        public ushort bulk_charging_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_discharge_cutoff_voltage
    {
        /// <summary>
        /// Four ushorts, 8 bytes.
        /// </summary>
        public ushort battery_cutoff_discharging_voltage_when_grid_off;
        public ushort battery_cutoff_discharging_voltage_when_grid_on;
        public ushort battery_re_discharging_voltage_when_grid_off;
        public ushort battery_re_discharging_voltage_when_grid_on;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_pv_energy_supply_priority
    {
        /// <summary>
        /// This one byte is the whole 1-byte struct.
        /// </summary>
        public byte priority;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_function_status
    {
        /// <summary>
        /// A 40-byte text buffer, the same size as the warning text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string function_status;
    }

    /// <summary>
    /// The total is 2 + 1 + 1 + 1 + 4 × 5 + 4 = 29 bytes. The first field is signed, so it can
    /// carry negative values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_extra_params
    {
        public short feeding_power_adjust;
        public byte battery_type;
        public byte feedin_power_factory;
        public byte battery_max_discharged_current_in_hybrid_mode;

        /// <summary>
        /// Each of the four time strings has only 5 bytes. With the terminating zero, that leaves
        /// room for 4 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string start_ac_charging_time;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string end_ac_charging_time;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string ac_output_on_time;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string ac_output_off_time;

        public byte battery_stop_discharge_percentage_when_grid_off;
        public byte battery_stop_discharge_percentage_when_grid_on;
        public byte battery_re_discharge_percentage_when_grid_off;
        public byte battery_re_discharge_percentage_when_grid_on;
    }
    /// <summary>
    /// The mixed field widths make the offsets irregular. For example, grid_power starts at offset
    /// 3, after the 1-byte mode and the 2-byte voltage. The struct totals 61 bytes and ends with
    /// the 20-byte device_status at offset 41.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_current_status
    {
        public byte working_mode;
        public ushort grid_voltage;
        /// <summary>
        /// The only signed 32-bit field in this struct, so negative power values can be
        /// represented.
        /// </summary>
        public int grid_power;
        public ushort grid_freq;
        public ushort ac_output_voltage;
        public uint ac_output_power;
        public ushort ac_output_freq;
        public ushort ac_output_current;
        public byte output_load_percent;
        public ushort p_bus_voltage;
        public ushort s_bus_voltage;
        public ushort battery_voltage;
        public byte battery_capacity;
        /// <summary>
        /// Each PV channel is a 4-byte power value followed by a 2-byte voltage.
        /// </summary>
        public uint pv1_input_power;
        public ushort pv1_input_voltage;
        public uint pv2_input_power;
        public ushort pv2_input_voltage;
        public ushort max_detecting_point_temperature;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string device_status;
    }

    /// <summary>
    /// The image is 313 bytes: 20 (date_time) + 46 + 16 + 40 + 20 + 61 + 18 + 6 + 8 + 8 + 1 + 40 +
    /// 29. This is the size ISV5GetBytes allocates and returns.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_data
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV5_system_information system_information;
        public _ISV5_power_generated power_generated;
        public _ISV5_warning_status warning_status;
        public _ISV5_flag_status flag_status;
        /// <summary>
        /// current_status starts at offset 142, after date_time, system information, power
        /// counters, warning text and flag text.
        /// </summary>
        public _ISV5_current_status current_status;
        public _ISV5_setting_range setting_range;
        public _ISV5_temperature temperature;
        public _ISV5_charger_status charger_status;
        public _ISV5_discharge_cutoff_voltage discharge_cutoff_voltage;
        public _ISV5_pv_energy_supply_priority pv_energy_supply_priority;
        public _ISV5_function_status function_status;
        /// <summary>
        /// extra_params is last, at offsets 284–312.
        /// </summary>
        public _ISV5_extra_params extra_params;
    }

    /// <summary>
    /// 4 + 20 + 4 + 20 = 48 bytes. It is not a member of _ISV5_data, and its peaks are signed ints
    /// where the ISV2 counterpart uses uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_day_peak
    {
        public int day_peak_pv1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string datetime_pv1;
        public int day_peak_pv2;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string datetime_pv2;
    }
    /// <summary>
    /// A 20-byte timestamp followed by the full 61-byte current status, 81 bytes in all. Any change
    /// to _ISV5_current_status also changes this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_avg_current_status
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV5_current_status current_status;
    }
    /// <summary>
    /// A 20-byte timestamp and a 4-byte uint, 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV5_pg_data
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public uint power;
    }
    ////////////////////////////逆变器5协议结束//////////////////////////////

    ////////////////////////////逆变器4协议开始//////////////////////////////
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_system_information
    {
        /// <summary>
        /// Two 30-byte strings and one 10-byte string, then eight ushorts and two bytes, for 88
        /// bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string model_type;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string serial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string main_cpu_version;
        public ushort ac_input_rating_voltage;
        public ushort ac_input_rating_current;
        public ushort ac_output_rating_voltage;
        public ushort ac_output_rating_freq;
        public ushort ac_output_rating_current;
        public ushort output_apparent_power;
        public ushort output_active_power;
        public ushort battery_rating_voltage;
        public byte machine_type;
        public byte topology;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_fault_warning_status
    {
        /// <summary>
        /// A 40-byte text buffer, laid out the same as the ISV5 warning text but a separate type.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string warning_status;
    }

    /// <summary>
    /// The total is 58 bytes. The 10-byte device status text is split into a low and a high part,
    /// with two bytes and an int between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_current_status
    {
        public byte working_mode;
        public ushort grid_voltage;
        public ushort grid_freq;
        public ushort ac_output_voltage;
        public ushort ac_output_freq;
        public ushort ac_output_apparent_power;
        public ushort ac_output_active_power;
        public byte output_load_percent;
        public ushort bus_voltage;
        public ushort battery_voltage;
        public byte battery_capacity;
        /// <summary>
        /// The discharge current is an unsigned ushort, while the charging current that follows is
        /// a signed int.
        /// </summary>
        public ushort battery_discharge_current;
        public int battery_charging_current;
        public ushort battery_voltage_from_scc;
        public ushort pv1_input_current;
        public ushort pv1_input_voltage;
        public byte inverter_heatsink_temperature;

        /// <summary>
        /// The low half of the device status occupies offsets 32–41.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string device_status_low;
        public byte battery_voltage_offset_for_fans_on;
        public byte eeprom_version;
        public int pv_charging_power;

        /// <summary>
        /// The high half occupies the final 10 bytes, offsets 48–57.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string device_status_high;
    }
    /// <summary>
    /// The image is 285 bytes: 20 + 88 + 40 + 58 + 40 + 15 + 24. Two member types are declared
    /// further down, which C# allows; only the member order here fixes the offsets. No byte
    /// conversion method exists for this aggregate in this class.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_data
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV4_system_information system_information;
        public _ISV4_fault_warning_status fault_warning_status;
        public _ISV4_current_status current_status;
        /// <summary>
        /// The ISV4 flag text is 40 bytes, unlike the 20-byte ISV5 flag text.
        /// </summary>
        public _ISV4_flag_status flag_status;
        public _ISV4_setting_params setting_params;
        public _ISV4_day_peak day_peak;
    }

    /// <summary>
    /// Bytes and ushorts interleave to 15 bytes. back_to_grid_voltage therefore starts at the odd
    /// offset 3.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_setting_params
    {
        public byte output_source_priority;
        public byte charger_source_priority;
        public byte battery_type;
        public ushort back_to_grid_voltage;
        public byte max_charging_current;
        public byte max_ac_charging_current;
        public ushort back_to_discharge_voltage;
        public ushort bulk_charging_voltage;
        public ushort float_charging_voltage;
        public ushort battery_cutoff_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_flag_status
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string flag_status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_day_peak
    {
        /// <summary>
        /// An unsigned uint, where the ISV5 peaks are signed ints.
        /// </summary>
        public uint day_peak;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string datetime;
    }
    /// <summary>
    /// 20 + 58 = 78 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV4_avg_current_status
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV4_current_status current_status;
    }
    ////////////////////////////逆变器4协议结束//////////////////////////////
    
    ////////////////////////////逆变器2协议开始//////////////////////////////
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_system_information
    {
        /// <summary>
        /// 30 + 10 + 10 + three ushorts = 56 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string serial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string main_cpu_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string secondary_cpu_version;
        public ushort ac_output_rating_voltage;
        public ushort ac_output_rating_current;
        public ushort battery_rating_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_power_generated
    {
        /// <summary>
        /// The same 16-byte shape as the ISV5 and ISV1 counters, but an independent type.
        /// </summary>
        public uint total_power;
        public uint day_power;
        public uint month_power;
        public uint year_power;
    }

    /// <summary>
    /// Each of the 23 conditions is its own byte, so this struct is 23 bytes. A field's byte offset
    /// equals its position in the list, counting from zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_warning_status
    {
        public byte latest_fault_code;
        public byte solar_input1_loss;
        public byte solar_input2_loss;
        public byte solar_input1_voltage_too_high;
        public byte solar_input2_voltage_too_high;
        public byte battery_under;
        public byte battery_low;
        public byte battery_open;
        public byte battery_voltage_too_high;
        public byte battery_low_in_hybrid_mode;
        public byte grid_voltage_high_loss;
        public byte grid_voltage_low_loss;
        public byte grid_frequency_high_loss;
        public byte grid_frequency_low_loss;
        public byte ac_input_longtime_average_voltage_over;
        public byte ac_input_voltage_loss;
        public byte ac_input_frequency_loss;
        public byte ac_input_island;
        public byte ac_input_phase_dislocation;
        public byte over_temperature;
        public byte overload;
        public byte EPO_active;
        public byte ac_input_wave_loss;
    }

    /// <summary>
    /// The total is 40 bytes. Here the PV voltage comes before the current and a 4-byte power for
    /// each channel, an order that differs from the ISV5 struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_current_status
    {
        public byte working_mode;
        public ushort grid_voltage;
        public ushort grid_freq;
        public ushort ac_output_voltage;
        public ushort ac_output_freq;
        public ushort ac_output_apparent_power;
        public ushort ac_output_active_power;
        public byte output_load_percent;
        public ushort battery_voltage;
        public byte battery_capacity;
        public ushort battery_discharge_current;
        public ushort battery_charging_current;
        public ushort pv1_input_voltage;
        public ushort pv1_input_current;
        public uint pv1_input_power;
        public ushort pv2_input_voltage;
        public ushort pv2_input_current;
        public uint pv2_input_power;
        /// <summary>
        /// The last three fields are single bytes at offsets 37, 38 and 39.
        /// </summary>
        public byte battery_power_direction;
        public byte inner_temperature;
        public byte external_battery_temperature;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_energy_status
    {
        /// <summary>
        /// Eight single bytes, 8 bytes.
        /// </summary>
        public byte solar_energy_distribution_priority;
        public byte solar_charge_battery;
        public byte ac_charge_battery;
        public byte feed_power_to_utility;
        public byte battery_discharge_to_loads_when_solar_normal;
        public byte battery_discharge_to_loads_when_solar_loss;
        public byte battery_discharge_to_utility_when_solar_normal;
        public byte battery_discharge_to_utility_when_solar_loss;
    }

    /// <summary>
    /// The total is 2 × 9 + 1 + 2 × 4 + 5 × 4 + 2 × 7 = 61 bytes. It is not a member of _ISV2_data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_setting_params
    {
        public ushort ac_input_highest_voltage;
        public ushort ac_input_lowest_voltage;
        public ushort ac_input_highest_freq;
        public ushort ac_input_lowest_freq;
        public ushort solar_input_highest_mppt_voltage;
        public ushort solar_input_lowest_mppt_voltage;
        public ushort solar_input_highest_voltage;
        public ushort solar_input_lowest_voltage;
        public ushort ac_input_longtime_highest_average_voltage;
        /// <summary>
        /// This lone byte sits at offset 18. Every ushort after it therefore starts at an odd
        /// offset, which one-byte packing allows.
        /// </summary>
        public byte lcd_sleep_wait_time;
        public ushort battery_maximum_charge_current;
        public ushort battery_constant_charge_voltage;
        public ushort battery_float_charge_voltage;
        public ushort wait_time_for_feed_power;

        /// <summary>
        /// The four 5-byte time strings each hold at most 4 characters plus the terminating zero.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string start_time_for_support_loads;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string end_time_for_support_loads;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string start_time_for_ac_charger;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string end_time_for_ac_charger;

        public ushort battery_under_voltage;
        public ushort battery_under_back_voltage;
        public ushort battery_weak_voltage_in_hybrid_mode;
        public ushort battery_weak_back_voltage_in_hybrid_mode;
        public ushort battery_stop_charger_current_level_in_float_charging;
        public ushort keep_charged_time_of_battery_catch_stop_charger_current_level;
        public ushort battery_voltage_of_recover_to_charge_when_battery_stop_charger_in_floating_charging;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_solar_acceptable_range
    {
        /// <summary>
        /// Four ushorts, 8 bytes.
        /// </summary>
        public ushort highest_mppt_input_voltage;
        public ushort lowest_mppt_input_voltage;
        public ushort highest_input_voltage;
        public ushort lowest_input_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_battery_settings
    {
        /// <summary>
        /// Nine ushorts, then two bytes, then three ushorts: 26 bytes.
        /// </summary>
        public ushort battery_maximum_charge_current;
        public ushort battery_constant_charge_voltage;
        public ushort battery_floating_charge_voltage;
        public ushort keep_charged_time_of_battery_catch_stopped_charging;
        public ushort battery_voltage_of_recover_to_charge;
        public ushort battery_under_voltage;
        public ushort battery_under_back_voltage;
        public ushort battery_weak_voltage_in_hybrid_mode;
        public ushort battery_weak_back_voltage_in_hybrid_mode;
        public byte battery_type;
        public byte ac_charger_keep_battery_voltage_function;
        public ushort ac_charger_keep_battery_voltage;
        public ushort max_ac_charging_current;
        public ushort battery_discharge_max_current_in_hybrid_mode;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_Day_Peak
    {
        /// <summary>
        /// Two unsigned 4-byte peaks, each followed by a 20-byte timestamp, for 48 bytes.
        /// </summary>
        public uint day_peak_pv1;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string datetime_pv1;
        public uint day_peak_pv2;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string datetime_pv2;
    }
    /// <summary>
    /// The image is 245 bytes: 20 + 56 + 16 + 23 + 40 + 8 + 8 + 26 + 48.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_data
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV2_system_information system_information;
        public _ISV2_power_generated power_generated;
        public _ISV2_warning_status warning_status;
        public _ISV2_current_status current_status;
        public _ISV2_energy_status energy_status;
        public _ISV2_solar_acceptable_range solar_acceptable_range;
        public _ISV2_battery_settings battery_settings;
        public _ISV2_Day_Peak day_peak;
    }
    /// <summary>
    /// 20 + 40 = 60 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_avg_current_status
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV2_current_status current_status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV2_pg_data
    {
        /// <summary>
        /// A 20-byte timestamp and a 4-byte uint, 24 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public uint power;
    }
    ////////////////////////////逆变器2协议结束//////////////////////////////

    ////////////////////////////逆变器1协议开始//////////////////////////////
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_system_information
    {
        /// <summary>
        /// Four strings (30 + 10 + 10 + 10) and three ushorts, 66 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
        public string serial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string main_cpu_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string slave1_cpu_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string slave2_cpu_version;
        public ushort ac_input_rating_voltage;
        public ushort ac_input_rating_current;
        public ushort battery_rating_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_power_generated
    {
        /// <summary>
        /// Four uints, 16 bytes.
        /// </summary>
        public uint total_power;
        public uint day_power;
        public uint month_power;
        public uint year_power;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_fault_warning_status
    {
        /// <summary>
        /// Seventeen single-byte fields, 17 bytes. As in the ISV2 warning struct, each condition
        /// has its own byte.
        /// </summary>
        public byte fault_code;
        public byte line_fault;
        public byte output_circuit_shortcut;
        public byte inverter_over_temperature;
        public byte fan_lock;
        public byte battery_voltage_high;
        public byte battery_voltage_low;
        public byte battery_under;
        public byte over_load;
        public byte eeprom_fault;
        public byte power_limit;
        public byte pv1_voltage_high;
        public byte pv2_voltage_high;
        public byte mppt1_overload_warning;
        public byte mppt2_overload_warning;
        public byte battery_too_low_for_scc1;
        public byte battery_too_low_for_scc2;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_current_status
    {
        /// <summary>
        /// The total is 25 bytes. Both battery currents are single bytes here, limited to 0–255,
        /// where ISV2 uses ushorts.
        /// </summary>
        public byte working_mode;
        public ushort grid_voltage;
        public ushort grid_freq;
        public ushort ac_output_voltage;
        public ushort ac_output_freq;
        public ushort ac_output_apparent_power;
        public ushort ac_output_active_power;
        public byte output_load_percent;
        public ushort battery_voltage;
        public byte battery_capacity;
        public byte battery_discharge_current;
        public byte battery_charging_current;
        public ushort pv1_input_power;
        public ushort pv1_input_voltage;
        public byte battery_power_direction;
        public byte inverter_heatsink_temperature;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_setting_params
    {
        /// <summary>
        /// Ushorts and bytes mixed: 2 + 2 + 1 + 10 + 6 + 2 = 23 bytes.
        /// </summary>
        public ushort ac_output_voltage;
        public ushort ac_output_freq;
        public byte ac_input_voltage_range;
        public ushort battery_under_voltage;
        public ushort charging_float_voltage;
        public ushort charging_bulk_voltage;
        public ushort battery_recharge_voltage;
        public ushort battery_redischarge_voltage;
        public byte max_charging_current;
        public byte max_ac_charging_current;
        public byte battery_type;
        public byte output_source_priority;
        public byte charger_source_priority;
        public byte solar_power_priority;
        public ushort battery_cutoff_voltage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_flag_status
    {
        /// <summary>
        /// Eight single bytes, 8 bytes.
        /// </summary>
        public byte buzzer;
        public byte overload_restart;
        public byte overtemperature_restart;
        public byte lcd_backlight_on;
        public byte alarm_when_source_interrupt;
        public byte fault_code_record;
        public byte overload_bypass;
        public byte default_lcd_after_1timeout;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_day_peak
    {
        /// <summary>
        /// An unsigned 4-byte peak and a 20-byte timestamp, 24 bytes.
        /// </summary>
        public uint day_peak;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string datetime;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_data
    {
        /// <summary>
        /// The image is 199 bytes: 20 + 66 + 16 + 17 + 25 + 8 + 23 + 24.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV1_system_information system_information;
        public _ISV1_power_generated power_generated;
        public _ISV1_fault_warning_status fault_warning_status;
        public _ISV1_current_status current_status;
        public _ISV1_flag_status flag_status;
        public _ISV1_setting_params setting_params;
        public _ISV1_day_peak day_peak;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_avg_current_status
    {
        /// <summary>
        /// 20 + 25 = 45 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public _ISV1_current_status current_status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct _ISV1_pg_data
    {
        /// <summary>
        /// A 20-byte timestamp and a 4-byte uint, 24 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string date_time;
        public uint power;
    }
    ////////////////////////////逆变器1协议结束//////////////////////////////

    public byte[] ISV5GetBytes(_ISV5_data data)
    {
        // Marshal.SizeOf gives the marshaled size implied by the layout attributes, 313 bytes for
        // this struct, not its managed size. The boxed copy of data is measured; the caller's
        // value is passed by value and is not changed.
        int size = Marshal.SizeOf(data);
        byte[] bytes = new byte[size];
        // The struct has to be marshaled into unmanaged memory first. The string fields only
        // become fixed ANSI byte buffers during that step.
        IntPtr structPtr = Marshal.AllocHGlobal(size);
        // The fields are written in declaration order: strings are converted to ANSI and padded
        // into their inline buffers, and integers are written in native byte order.
        Marshal.StructureToPtr(data, structPtr, true);
        // This copies every byte of the unmanaged image into the managed array, so the result
        // stays valid after the buffer is freed.
        Marshal.Copy(structPtr, bytes, 0, size);
        // The unmanaged block is not tracked by the garbage collector, so it is released here once
        // its contents have been copied.
        Marshal.FreeHGlobal(structPtr);
        return bytes;
    }
}
