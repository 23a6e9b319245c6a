/*
 * Fixed binary layouts for request and return message headers, for a common header carrying a
 * serial and a type byte, and for ISV1, ISV2, ISV4 and ISV5 data records, plus methods that turn
 * some of these structs into byte arrays and back. Every GetBytes method marshals its struct into
 * a temporary unmanaged block and copies that block into a new managed array, and every FromBytes
 * method copies bytes into such a block and marshals them back into a struct. The Size methods
 * return Marshal.SizeOf for a type, which is the byte count the matching GetBytes produces and the
 * matching FromBytes reads. Because every struct is sequential, Ansi and Pack = 1, its byte image
 * is its fields in declaration order with no padding and with strings as fixed-width single-byte
 * buffers. No state is shared, so the methods can be called in any order.
 */
using System;
using System.Runtime.InteropServices;

namespace TestISM
{
    /// <summary>
    /// Has no fields, so no method depends on or changes instance state, and the nested structs can
    /// be used without creating an instance.
    /// </summary>
    class DataStruct
    {
        //message class header
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _message_request_header
        {
            /// <summary>
            /// Takes 103 bytes: msg_id at 0, msg_num at 1-2, str1 at 3-52, str2 at 53-102. Pack = 1
            /// is what lets msg_num start at odd offset 1 instead of being aligned to 2.
            /// </summary>
            public byte msg_id;
            public ushort msg_num;
            /// <summary>
            /// ByValTStr stores the text inline as a fixed 50-byte ANSI buffer rather than as a
            /// pointer. Longer text is cut to fit the buffer on write, and on read the text ends at
            /// the first zero byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string str1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string str2;
        };

        /// <summary>
        /// Takes 5 bytes: msg_id at 0, msg_status at 1, error_code at 2, msg_num at 3-4. msg_num
        /// sits at offset 3 here but at 1 in the request header, so the two headers cannot be read
        /// through each other's FromBytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _message_return_header
        {
            public byte msg_id;
            public byte msg_status;
            public byte error_code;
            public ushort msg_num;
        };

        // ISV1
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_system_information
        {
            /// <summary>
            /// Takes 66 bytes: the four strings fill 30 + 10 + 10 + 10 = 60 bytes, and the three
            /// ushorts follow at 60, 62 and 64.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string serial;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string main_cpu_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string slave1_cpu_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string slave2_cpu_version;
            /// <summary>
            /// Multi-byte numbers are copied in the host's native byte order. A peer using the
            /// other byte order would read these values with their bytes swapped.
            /// </summary>
            public ushort ac_input_rating_voltage;
            public ushort ac_input_rating_current;
            public ushort battery_rating_voltage;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_power_generated
        {
            /// <summary>
            /// Takes 16 bytes, four unsigned 32-bit counters at 0, 4, 8 and 12.
            /// </summary>
            public uint total_power;
            public uint day_power;
            public uint month_power;
            public uint year_power;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_fault_warning_status
        {
            /// <summary>
            /// Seventeen one-byte fields take 17 bytes, fault_code at 0 through
            /// battery_too_low_for_scc2 at 16. Adding, removing or reordering a field shifts every
            /// later byte and changes the size of _ISV1_data.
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
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_current_status
        {
            /// <summary>
            /// Takes 25 bytes: working_mode 0, six ushorts 1-12, output_load_percent 13,
            /// battery_voltage 14-15, battery_capacity 16, the two current bytes 17 and 18,
            /// pv1_input_power 19-20, pv1_input_voltage 21-22, battery_power_direction 23,
            /// inverter_heatsink_temperature 24.
            /// </summary>
            public byte working_mode;
            public ushort grid_voltage;
            public ushort grid_freq;
            public ushort ac_output_voltage;
            public ushort ac_output_freq;
            public ushort ac_output_apparent_power;//VA
            public ushort ac_output_active_power;//Watt
            public byte output_load_percent;
            public ushort battery_voltage;
            public byte battery_capacity;
            /// <summary>
            /// Both battery currents are single bytes here, range 0 to 255. The ISV2 layout uses
            /// ushort for them, which is one reason its current status takes 40 bytes against 25
            /// here.
            /// </summary>
            public byte battery_discharge_current;
            public byte battery_charging_current;
            public ushort pv1_input_power;//Watt
            public ushort pv1_input_voltage;
            public byte battery_power_direction;
            public byte inverter_heatsink_temperature;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_flag_status
        {
            /// <summary>
            /// Eight one-byte flags take 8 bytes, in declaration order.
            /// </summary>
            public byte buzzer;
            public byte overload_restart;
            public byte overtemperature_restart;
            public byte lcd_backlight_on;
            public byte alarm_when_source_interrupt;
            public byte fault_code_record;
            public byte overload_bypass;
            public byte default_lcd_after_1timeout;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_setting_params
        {
            /// <summary>
            /// Takes 23 bytes: the two ushorts 0-3, ac_input_voltage_range 4, five ushorts 5-14,
            /// six bytes 15-20, battery_cutoff_voltage 21-22. The single byte at 4 leaves the next
            /// ushorts on odd offsets, which is allowed only because of Pack = 1.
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
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_day_peak
        {
            /// <summary>
            /// Takes 24 bytes, the uint at 0-3 and the 20-byte datetime text at 4-23.
            /// </summary>
            public uint day_peak;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string datetime;
        };
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_data
        {
            /// <summary>
            /// Takes 199 bytes: 20 + 66 + 16 + 17 + 25 + 8 + 23 + 24. The nested structs are stored
            /// inline, so system_information starts at 20, power_generated at 86,
            /// fault_warning_status at 102, current_status at 119, flag_status at 144,
            /// setting_params at 152 and day_peak at 175.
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
        };

        /// <summary>
        /// Returns 103. A caller can use it to know how many bytes must be collected before
        /// MsgReqHeaderFromBytes can run.
        /// </summary>
        public int MsgReqHeaderSize()
        {
            return Marshal.SizeOf(new _message_request_header());
        }
        /// <summary>
        /// Builds the 103-byte image in three steps: StructureToPtr writes the marshaled struct
        /// into a fresh unmanaged block, Marshal.Copy moves that block into a new managed array,
        /// and the block is then freed.
        /// </summary>
        public byte[] MsgReqHeaderGetBytes(_message_request_header data)
        {
            // The struct has a fixed layout, so this size is always the same value
            // MsgReqHeaderSize returns.
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            // The returned array is a separate managed copy, so freeing the unmanaged block here
            // does not affect it.
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Reads the first 103 bytes of arr and ignores any that follow. A shorter or null array
        /// makes Marshal.Copy throw before any struct is built.
        /// </summary>
        public _message_request_header MsgReqHeaderFromBytes(byte[] arr)
        {
            // This value only supplies the size and the runtime type, because the marshaled result
            // replaces it.
            _message_request_header data = new _message_request_header();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            // PtrToStructure returns a boxed object of the type given by data.GetType(), and the
            // cast unboxes it into a new struct value.
            data = (_message_request_header)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }
        /// <summary>
        /// Returns 5.
        /// </summary>
        public int MsgReturnHeaderSize()
        {
            return Marshal.SizeOf(new _message_return_header());
        }
        /// <summary>
        /// Same allocate, marshal, copy and free sequence as the request header, producing a 5-byte
        /// array.
        /// </summary>
        public byte[] MsgReturnHeaderGetBytes(_message_return_header data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Reads the first 5 bytes of arr and ignores any that follow. A shorter or null array
        /// makes Marshal.Copy throw.
        /// </summary>
        public _message_return_header MsgReturnHeaderFromBytes(byte[] arr)
        {
            _message_return_header data = new _message_return_header();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_message_return_header)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);
            return data;
        }

        //ISV1 avg current staus
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV1_avg_current_status
        {
            /// <summary>
            /// Takes 45 bytes: 20 bytes of date_time text, then the 25-byte ISV1 current status
            /// starting at offset 20.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public _ISV1_current_status current_status;
        };
        /// <summary>
        /// Returns 45.
        /// </summary>
        public int ISV1AvgCSSize()
        {
            return Marshal.SizeOf(new _ISV1_avg_current_status());
        }
        /// <summary>
        /// Produces a 45-byte array through the same unmanaged round trip as the other GetBytes
        /// methods.
        /// </summary>
        public byte[] ISV1AvgCSGetBytes(_ISV1_avg_current_status data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Needs at least 45 bytes in arr, and any bytes after the 45th are ignored.
        /// </summary>
        public _ISV1_avg_current_status ISV1AvgCSFromBytes(byte[] arr)
        {
            _ISV1_avg_current_status data = new _ISV1_avg_current_status();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_ISV1_avg_current_status)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }

        // ISV2
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_current_status
        {
            /// <summary>
            /// Takes 40 bytes: working_mode 0, six ushorts 1-12, output_load_percent 13,
            /// battery_voltage 14-15, battery_capacity 16, discharge 17-18, charging 19-20, pv1
            /// voltage 21-22, pv1 current 23-24, pv1 power 25-28, pv2 voltage 29-30, pv2 current
            /// 31-32, pv2 power 33-36, then three bytes 37-39.
            /// </summary>
            public byte working_mode;
            public ushort grid_voltage;
            public ushort grid_freq;
            public ushort ac_output_voltage;
            public ushort ac_output_freq;
            public ushort ac_output_apparent_power;//VA
            public ushort ac_output_active_power;//Watt
            public byte output_load_percent;
            public ushort battery_voltage;
            public byte battery_capacity;
            public ushort battery_discharge_current;
            public ushort battery_charging_current;
            public ushort pv1_input_voltage;
            public ushort pv1_input_current;
            /// <summary>
            /// Input power is a 4-byte uint here, where ISV1 uses a ushort, so values above 65535
            /// fit in this layout.
            /// </summary>
            public uint pv1_input_power;//Watt
            public ushort pv2_input_voltage;
            public ushort pv2_input_current;
            public uint pv2_input_power;//Watt
            public byte battery_power_direction;
            public byte inner_temperature;
            public byte external_battery_temperature;
        };

        //Same to ISV 1
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_power_generated
        {
            /// <summary>
            /// Has the same 16-byte layout as the ISV1 struct but is a distinct type, so C# will
            /// not assign one to the other without copying field by field.
            /// </summary>
            public uint total_power;
            public uint day_power;
            public uint month_power;
            public uint year_power;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_system_information
        {
            /// <summary>
            /// Takes 56 bytes: 30 + 10 + 10 bytes of text, then three ushorts at 50, 52 and 54. The
            /// ISV1 layout has one more version string, so these records are not interchangeable.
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

        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_fault_warning_status
        {
            /// <summary>
            /// Takes 23 bytes: latest_fault_code at 0, the solar and battery flags at 1-9, the AC
            /// flags at 10-18, and the last four flags at 19-22.
            /// </summary>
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

            //-- AC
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

        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_solar_acceptable_range
        {
            /// <summary>
            /// Takes 8 bytes, four ushorts in declaration order.
            /// </summary>
            public ushort highest_mppt_input_voltage;
            public ushort lowest_mppt_input_voltage;
            public ushort highest_input_voltage;
            public ushort lowest_input_voltage;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_battery_settings
        {
            /// <summary>
            /// Takes 26 bytes: nine ushorts at 0-17, battery_type at 18, the keep-voltage function
            /// byte at 19, then three ushorts at 20-25.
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
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_energy_status
        {
            /// <summary>
            /// Eight one-byte fields take 8 bytes.
            /// </summary>
            public byte solar_energy_distribution_priority;
            public byte solar_charge_battery;
            public byte ac_charge_battery;
            public byte feed_power_to_utility;
            public byte battery_discharge_to_loads_when_solar_normal;
            public byte battery_discharge_to_loads_when_solar_loss;
            public byte battery_discharge_to_utility_when_solar_normal;
            public byte battery_discharge_to_utility_when_solar_loss;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_day_peak
        {
            /// <summary>
            /// Takes 48 bytes: day_peak_pv1 0-3, datetime_pv1 4-23, day_peak_pv2 24-27,
            /// datetime_pv2 28-47.
            /// </summary>
            public uint day_peak_pv1;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string datetime_pv1;

            public uint day_peak_pv2;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string datetime_pv2;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_data
        {
            /// <summary>
            /// Takes 245 bytes: 20 + 56 + 16 + 23 + 40 + 8 + 8 + 26 + 48. system_information starts
            /// at 20, power_generated at 76, fault_warning_status at 92, current_status at 115,
            /// energy_status at 155, solar_acceptable_range at 163, battery_settings at 171 and
            /// day_peak at 197.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public _ISV2_system_information system_information;
            public _ISV2_power_generated power_generated;
            public _ISV2_fault_warning_status fault_warning_status;
            public _ISV2_current_status current_status;
            public _ISV2_energy_status energy_status;
            public _ISV2_solar_acceptable_range solar_acceptable_range;
            public _ISV2_battery_settings battery_settings;
            public _ISV2_day_peak day_peak;
        };

        /// <summary>
        /// Returns 199, the full ISV1 record size.
        /// </summary>
        public int ISV1Size()
        {
            return Marshal.SizeOf(new _ISV1_data());
        }
        /// <summary>
        /// Returns 245, the full ISV2 record size.
        /// </summary>
        public int ISV2Size()
        {
            return Marshal.SizeOf(new _ISV2_data());
        }
        /// <summary>
        /// Returns 285. _ISV4_data is declared further down, and C# allows that forward reference
        /// inside the class.
        /// </summary>
        public int ISV4Size()
        {
            return Marshal.SizeOf(new _ISV4_data());
        }

        /// <summary>
        /// Produces a 199-byte array through the same unmanaged round trip as the header methods.
        /// </summary>
        public byte[] ISV1GetBytes(_ISV1_data data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Produces a 245-byte array.
        /// </summary>
        public byte[] ISV2GetBytes(_ISV2_data data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Produces a 285-byte array.
        /// </summary>
        public byte[] ISV4GetBytes(_ISV4_data data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Needs at least 199 bytes in arr, and any later bytes are ignored. A shorter or null
        /// array throws in Marshal.Copy.
        /// </summary>
        public _ISV1_data ISV1FromBytes(byte[] arr)
        {
            _ISV1_data data = new _ISV1_data();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_ISV1_data)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }
        /// <summary>
        /// Needs at least 245 bytes in arr, and any later bytes are ignored.
        /// </summary>
        public _ISV2_data ISV2FromBytes(byte[] arr)
        {
            _ISV2_data data = new _ISV2_data();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_ISV2_data)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }
        /// <summary>
        /// Needs at least 285 bytes in arr, and any later bytes are ignored.
        /// </summary>
        public _ISV4_data ISV4FromBytes(byte[] arr)
        {
            _ISV4_data data = new _ISV4_data();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_ISV4_data)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }

        //ISV2 avg current staus
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV2_avg_current_status
        {
            /// <summary>
            /// Takes 60 bytes: 20 bytes of date_time text, then the 40-byte ISV2 current status
            /// starting at offset 20.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public _ISV2_current_status current_status;
        };
        /// <summary>
        /// Returns 60.
        /// </summary>
        public int ISV2AvgCSSize()
        {
            return Marshal.SizeOf(new _ISV2_avg_current_status());
        }
        /// <summary>
        /// Produces a 60-byte array.
        /// </summary>
        public byte[] ISV2AvgCSGetBytes(_ISV2_avg_current_status data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Needs at least 60 bytes in arr, and any bytes after the 60th are ignored.
        /// </summary>
        public _ISV2_avg_current_status ISV2AvgCSFromBytes(byte[] arr)
        {
            _ISV2_avg_current_status data = new _ISV2_avg_current_status();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_ISV2_avg_current_status)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }

        // ISV4
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_system_information
        {
            /// <summary>
            /// Takes 88 bytes: model_type 0-29, serial 30-59, main_cpu_version 60-69, eight ushorts
            /// 70-85, machine_type 86, topology 87. serial starts at 30 here, while the ISV1, ISV2
            /// and ISV5 system information put it at 0.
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
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_fault_warning_status
        {
            /// <summary>
            /// The whole fault and warning state is a single 40-byte text field. Individual
            /// warnings are not separate fields as they are in the ISV1 and ISV2 layouts.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string warning_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_current_status
        {
            /// <summary>
            /// Takes 58 bytes: working_mode 0, six ushorts 1-12, load 13, bus_voltage 14-15,
            /// battery_voltage 16-17, capacity 18, discharge 19-20, charging 21-24,
            /// battery_voltage_from_scc 25-26, pv1 current 27-28, pv1 voltage 29-30, heatsink 31,
            /// device_status_low 32-41, two bytes 42-43, pv_charging_power 44-47,
            /// device_status_high 48-57.
            /// </summary>
            public byte working_mode;
            public ushort grid_voltage;
            public ushort grid_freq;
            public ushort ac_output_voltage;
            public ushort ac_output_freq;
            public ushort ac_output_apparent_power;//VA
            public ushort ac_output_active_power;//Watt
            public byte output_load_percent;
            //--DC
            public ushort bus_voltage;
            public ushort battery_voltage;
            public byte battery_capacity;
            public ushort battery_discharge_current;
            /// <summary>
            /// The charging current is a signed 4-byte int while the discharge current is a 2-byte
            /// ushort, so the two fields differ in both width and signedness.
            /// </summary>
            public int battery_charging_current;
            public ushort battery_voltage_from_scc;
            public ushort pv1_input_current;
            public ushort pv1_input_voltage;
            public byte inverter_heatsink_temperature;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string device_status_low;
            public byte battery_voltage_offset_for_fans_on;
            public byte eeprom_version;
            public int pv_charging_power;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string device_status_high;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_flag_status
        {
            /// <summary>
            /// A single 40-byte text field holds all flags.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string flag_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_setting_params
        {
            /// <summary>
            /// Takes 15 bytes: three bytes 0-2, back_to_grid_voltage 3-4, two bytes 5-6, four
            /// ushorts 7-14.
            /// </summary>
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
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_day_peak
        {
            /// <summary>
            /// Takes 24 bytes, the same shape as the ISV1 day peak.
            /// </summary>
            public uint day_peak;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string datetime;
        };
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV4_data
        {
            /// <summary>
            /// Takes 285 bytes: 20 + 88 + 40 + 58 + 40 + 15 + 24. system_information starts at 20,
            /// fault_warning_status at 108, current_status at 148, flag_status at 206,
            /// setting_params at 246 and day_peak at 261. Unlike the ISV1 and ISV2 records, it has
            /// no power_generated section.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public _ISV4_system_information system_information;
            public _ISV4_fault_warning_status fault_warning_status;
            public _ISV4_current_status current_status;
            public _ISV4_flag_status flag_status;
            public _ISV4_setting_params setting_params;
            public _ISV4_day_peak day_peak;
        };

        //ISV5
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_system_information
        {
            /// <summary>
            /// Takes 46 bytes: 30 + 10 bytes of text, then three ushorts at 40, 42 and 44.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string serial;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string main_cpu_version;
            public ushort ac_output_rating_voltage;
            public ushort ac_output_rating_current;
            public ushort battery_rating_voltage;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_power_generated
        {
            /// <summary>
            /// Takes 16 bytes, the same shape as the ISV1 and ISV2 counters.
            /// </summary>
            public uint total_power;
            public uint day_power;
            public uint month_power;
            public uint year_power;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_warning_status
        {
            /// <summary>
            /// A single 40-byte text field holds the warning state.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string warning_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_flag_status
        {
            /// <summary>
            /// A single 20-byte text field holds the flags, half the width of the ISV4 flag text.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string flag_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_current_status
        {
            /// <summary>
            /// Takes 64 bytes: working_mode 0, grid_voltage 1-2, grid_power 3-6, grid_freq 7-8,
            /// ac_output_voltage 9-10, ac_output_power 11-14, ac_output_freq 15-16,
            /// ac_output_current 17-18, output_load_percent 19-22, p_bus 23-24, s_bus 25-26,
            /// battery_voltage 27-28, capacity 29, pv1 power 30-33, pv1 voltage 34-35, pv2 power
            /// 36-39, pv2 voltage 40-41, temperature 42-43, device_status 44-63.
            /// </summary>
            public byte working_mode;

            public ushort grid_voltage;
            /// <summary>
            /// Marshaling lays out every instance field whatever its access, so these 4 bytes stay
            /// in the image and are filled on read and written on write. Code outside the struct
            /// cannot read or set the field.
            /// </summary>
            private int grid_power;//Watt
            public ushort grid_freq;

            public ushort ac_output_voltage;
            public uint ac_output_power;//Watt
            public ushort ac_output_freq;
            public ushort ac_output_current;

            /// <summary>
            /// The load percent is a 4-byte uint here, while the ISV1, ISV2 and ISV4 layouts use a
            /// single byte, which shifts every later field by three bytes compared with a byte-wide
            /// field.
            /// </summary>
            public uint output_load_percent;

            public ushort p_bus_voltage;
            public ushort s_bus_voltage; //V
            public ushort battery_voltage; //V

            public byte battery_capacity;
            public uint pv1_input_power; //Watt
            public ushort pv1_input_voltage; //V
            public uint pv2_input_power; //Watt
            public ushort pv2_input_voltage; //V
            public ushort max_detecting_point_temperature;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string device_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_avg_current_status
        {
            /// <summary>
            /// Takes 84 bytes: 20 bytes of date_time text, then the 64-byte ISV5 current status.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public _ISV5_current_status current_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_grid_output_voltage_range
        {
            /// <summary>
            /// Takes 4 bytes, the high point at 0-1 and the low point at 2-3.
            /// </summary>
            public ushort high_loss_point;
            public ushort low_loss_point;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_grid_output_frequency_range
        {
            /// <summary>
            /// Takes 4 bytes with the same shape as the voltage range, as a separate type.
            /// </summary>
            public ushort high_loss_point;
            public ushort low_loss_point;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_current_max_output_power
        {
            /// <summary>
            /// A single-field struct still adds only its 2 bytes when nested.
            /// </summary>
            public ushort power;//Watt
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_pv_input_voltage_range_for_mppt
        {
            /// <summary>
            /// Takes 4 bytes, the high voltage before the low voltage.
            /// </summary>
            public ushort high_voltage;
            public ushort low_voltage;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_pv_input_voltage_range
        {
            /// <summary>
            /// Takes 4 bytes, with the same order as the MPPT range.
            /// </summary>
            public ushort high_voltage;
            public ushort low_voltage;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_setting_range
        {
            /// <summary>
            /// Takes 18 bytes: voltage range 0-3, frequency range 4-7, max output power 8-9, MPPT
            /// range 10-13, PV input range 14-17.
            /// </summary>
            public _ISV5_grid_output_voltage_range grid_output_voltage_range;
            public _ISV5_grid_output_frequency_range grid_output_frequency_range;
            public _ISV5_current_max_output_power current_max_output_power;
            public _ISV5_pv_input_voltage_range_for_mppt pv_input_voltage_range_for_mppt;
            public _ISV5_pv_input_voltage_range pv_input_voltage_range;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_temperature
        {
            /// <summary>
            /// Takes 6 bytes, three ushorts.
            /// </summary>
            public ushort boost_temperature;
            public ushort inverter_temperature;
            public ushort inner_temperature;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_charger_status
        {
            /// <summary>
            /// Takes 8 bytes, four ushorts.
            /// </summary>
            public ushort charging_current;
            public ushort float_charging_voltage;
            public ushort max_charging_current;
            public ushort bulk_charging_voltage;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_discharge_cutoff_voltage
        {
            /// <summary>
            /// Takes 8 bytes: the two cutoff voltages, then the two re-discharge voltages.
            /// </summary>
            public ushort battery_cutoff_discharging_voltage_when_grid_off;
            public ushort battery_cutoff_discharging_voltage_when_grid_on;
            public ushort battery_re_discharging_voltage_when_grid_off;
            public ushort battery_re_discharging_voltage_when_grid_on;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_pv_energy_supply_priority
        {
            /// <summary>
            /// Takes 1 byte, the smallest section of _ISV5_data.
            /// </summary>
            public byte priority;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_function_status
        {
            /// <summary>
            /// A single 40-byte text field holds the function state.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string function_status;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_extra_params
        {
            /// <summary>
            /// Takes 29 bytes. feeding_power_adjust is a signed short at 0-1 and so can carry
            /// negative values. Three bytes follow at 2-4, the four time strings at 5, 10, 15 and
            /// 20, and the four percentage bytes at 25-28.
            /// </summary>
            public short feeding_power_adjust; //Watt
            public byte battery_type;
            public byte feedin_power_factory;
            public byte battery_max_discharged_current_in_hybrid_mode;
            /// <summary>
            /// Each time string is a fixed 5-byte buffer. On read, its text ends at the first zero
            /// byte.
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
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_day_peak
        {
            /// <summary>
            /// Takes 48 bytes with the same offsets as the ISV2 day peak, but the peaks are signed
            /// ints here rather than uints.
            /// </summary>
            public int day_peak_pv1;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string datetime_pv1;
            public int day_peak_pv2;//Watt
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string datetime_pv2;

        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_data
        {
            /// <summary>
            /// Takes 316 bytes. system_information starts at 20, power_generated at 66,
            /// warning_status at 82, flag_status at 122, current_status at 142, setting_range at
            /// 206, temperature at 224, charger_status at 230, discharge_cutoff_voltage at 238,
            /// pv_energy_supply_priority at 246, function_status at 247 and extra_params at 287.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public _ISV5_system_information system_information;
            public _ISV5_power_generated power_generated;
            public _ISV5_warning_status warning_status;
            public _ISV5_flag_status flag_status;
            public _ISV5_current_status current_status;
            public _ISV5_setting_range setting_range;
            public _ISV5_temperature temperature;
            public _ISV5_charger_status charger_status;
            public _ISV5_discharge_cutoff_voltage discharge_cutoff_voltage;
            public _ISV5_pv_energy_supply_priority pv_energy_supply_priority;
            public _ISV5_function_status function_status;
            public _ISV5_extra_params extra_params;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV5_pg_data
        {
            /// <summary>
            /// Takes 24 bytes, 20 bytes of date_time text followed by the uint at 20-23.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string date_time;
            public uint power;//Watt
        };

        // ISV Header for all ISV type
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct _ISV_header
        {
            /// <summary>
            /// Takes 31 bytes, serial at 0-29 and isv_type at 30.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string serial;
            public byte isv_type;
        };
        /// <summary>
        /// Returns 31.
        /// </summary>
        public int ISVHeaderSize()
        {
            return Marshal.SizeOf(new _ISV_header());
        }
        /// <summary>
        /// Produces a 31-byte array through the same unmanaged round trip as the other GetBytes
        /// methods.
        /// </summary>
        public byte[] ISVheaderGetBytes(_ISV_header data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        /// <summary>
        /// Reads only the first 31 bytes of arr, so any later bytes in the same array are left
        /// untouched. A shorter or null array throws in Marshal.Copy.
        /// </summary>
        public _ISV_header ISVHeaderFromBytes(byte[] arr)
        {
            _ISV_header data = new _ISV_header();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, ptr, size);
            data = (_ISV_header)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);

            return data;
        }
    }


}
