/*
 * Defines named device setting commands as fixed pairs of a display name and a command prefix.
 * Each is exposed as a static readonly instance, and all of them are collected in settingCommands.
 * PrivateSetting sends value with an argument appended and shows commandName in its result dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingCommand : MonoBehaviour
{
    /// <summary>
    /// Shown to the user: PrivateSetting copies it into currentCommand and appends a success or
    /// failure suffix.
    /// </summary>
    public string commandName;
    /// <summary>
    /// Prefix of the sent command; the caller's argument text is appended directly, with no
    /// separator.
    /// </summary>
    public string value;

    /// <summary>
    /// Each instance below passes its own field name as commandName, so the label shown after a
    /// setting reply is the identifier text itself.
    /// </summary>
    public SettingCommand(string commandName, string value)
    {
        this.commandName = commandName;
        this.value = value;
    }

    /// <summary>
    /// Used by OnPowerSupplyChange, whose UI-supplied string follows this prefix.
    /// </summary>
    public static readonly SettingCommand SET_ENABLE_DISABLE_MACHINE_SUPPLY_POWER_TO_THE_LOADS = new SettingCommand("SET_ENABLE_DISABLE_MACHINE_SUPPLY_POWER_TO_THE_LOADS", "^S005LON");
    /// <summary>
    /// The fields hold fixed references, but commandName and value stay public and writable, so
    /// changing either on one instance changes it for every caller sharing that instance.
    /// </summary>
    public static readonly SettingCommand SET_ENABLE_DISABLE_STATUS = new SettingCommand("SET_ENABLE_DISABLE_STATUS", "^S004P");
    public static readonly SettingCommand SET_DATE_TIME = new SettingCommand("SET_DATE_TIME", "^S016DAT");
    //Grid tied setting.
    public static readonly SettingCommand SET_AC_INPUT_HIGHEST_VOLTAGE_FOR_FEEDING_POWER = new SettingCommand("SET_AC_INPUT_HIGHEST_VOLTAGE_FOR_FEEDING_POWER", "^S009GOHV");
    /// <summary>
    /// Highest and lowest limits are separate commands, so changing both bounds of a range takes
    /// two sends, one per bound.
    /// </summary>
    public static readonly SettingCommand SET_AC_INPUT_LOWEST_VOLTAGE_FOR_FEEDING_POWER = new SettingCommand("SET_AC_INPUT_LOWEST_VOLTAGE_FOR_FEEDING_POWER", "^S009GOLV");
    public static readonly SettingCommand SET_AC_INPUT_HIGHEST_FREQUENCY_FOR_FEEDING_POWER = new SettingCommand("SET_AC_INPUT_HIGHEST_FREQUENCY_FOR_FEEDING_POWER", "^S009GOHF");
    public static readonly SettingCommand SET_AC_INPUT_LOWEST_FREQUENCY_FOR_FEEDING_POWER = new SettingCommand("SET_AC_INPUT_LOWEST_FREQUENCY_FOR_FEEDING_POWER", "^S009GOLF");
    public static readonly SettingCommand SET_MAX_POWER_OF_FEEDING_GRID = new SettingCommand("SET_MAX_POWER_OF_FEEDING_GRID", "^S011GPMP");
    //    Solar setting
    public static readonly SettingCommand SET_SOLAR_INPUT_HIGHEST_VOLTAGE = new SettingCommand("SET_SOLAR_INPUT_HIGHEST_VOLTAGE", "^S009SIHV");
    public static readonly SettingCommand SET_SOLAR_INPUT_LOWEST_VOLTAGE = new SettingCommand("SET_SOLAR_INPUT_LOWEST_VOLTAGE", "^S009SILV");
    public static readonly SettingCommand SET_SOLAR_INPUT_HIGHEST_MPPT_VOLTAGE = new SettingCommand("SET_SOLAR_INPUT_HIGHEST_MPPT_VOLTAGE", "^S011MPPTHV");
    public static readonly SettingCommand SET_SOLAR_INPUT_LOWEST_MPPT_VOLTAGE = new SettingCommand("SET_SOLAR_INPUT_LOWEST_MPPT_VOLTAGE", "^S011MPPTLV");

    //LCD setting
    public static readonly SettingCommand SET_LCD_SLEEP_WAIT_TIME = new SettingCommand("SET_LCD_SLEEP_WAIT_TIME", "^S006LST");
    //Battery setting
    public static readonly SettingCommand SET_BATTERY_MAXIMUM_CHARGE_CURRENT = new SettingCommand("SET_BATTERY_MAXIMUM_CHARGE_CURRENT", "^S010MCHGC");
    public static readonly SettingCommand SET_BATTERY_MAXIMUM_CHARGE_VOLTAGE = new SettingCommand("SET_BATTERY_MAXIMUM_CHARGE_VOLTAGE", "^S015MCHGV");
    /// <summary>
    /// Grouping comments only organize the declarations; what matters is the instance and its
    /// position in settingCommands.
    /// </summary>
    public static readonly SettingCommand SET_AC_INPUT_LONG_TIME_HIGHEST_AVERAGE_VOLTAGE = new SettingCommand("SET_AC_INPUT_LONG_TIME_HIGHEST_AVERAGE_VOLTAGE", "^S010GLTHV");
    public static readonly SettingCommand SET_BATTERY_DISCHARGE_VOLTAGE = new SettingCommand("SET_BATTERY_DISCHARGE_VOLTAGE", "^S025BATDV");

    //Energy distribution setting
    public static readonly SettingCommand SET_SOLAR_ENERGY_DISTRIBUTION_OF_PRIORITY = new SettingCommand("SET_SOLAR_ENERGY_DISTRIBUTION_OF_PRIORITY", "^S006SEP");
    /// <summary>
    /// Used by OnEnergyDistributionChanged, which appends the pressed button's parent name and then
    /// the button's own name. Callers refer to it by the spelling ENEGRY, so renaming the field
    /// means updating them.
    /// </summary>
    public static readonly SettingCommand SET_ENEGRY_DISTRIBUTION = new SettingCommand("SET_ENEGRY_DISTRIBUTION", "^S017BCA");


    //AC and UT setting
    public static readonly SettingCommand SET_MACHINE_MODEL = new SettingCommand("SET_MACHINE_MODEL", "^S006DM");
    public static readonly SettingCommand SET_CHANGABLE_PARAMETER_RESTORE_TO_DEFAULT_VALUE = new SettingCommand("SET_CHANGABLE_PARAMETER_RESTORE_TO_DEFAULT_VALUE", "^S003PF");
    public static readonly SettingCommand SET_AC_OUTPUT_FREQUENCY = new SettingCommand("SET_AC_OUTPUT_FREQUENCY", "^S004F");
    public static readonly SettingCommand SET_AC_OUTPUT_RATED_VOLTAGE = new SettingCommand("SET_AC_OUTPUT_RATED_VOLTAGE", "^S006V");
    //    Valid 60-270
    public static readonly SettingCommand SET_WAIT_TIME_FOR_FEED_POWER = new SettingCommand("SET_WAIT_TIME_FOR_FEED_POWER", "^S006FT");
    public static readonly SettingCommand SET_AC_CHARGE_TIME_BUCKET = new SettingCommand("SET_AC_CHARGE_TIME_BUCKET", "^S014ACCT");
    public static readonly SettingCommand SET_AC_SUPPLY_LOAD_TIME_BUCKET = new SettingCommand("SET_AC_SUPPLY_LOAD_TIME_BUCKET", "^S014ACLT");
    /// <summary>
    /// Used by OnBatteryTypeChanged: dropdown index 2 sends "^S004BT" followed by "2", that is
    /// "^S004BT2".
    /// </summary>
    public static readonly SettingCommand SET_BATTERY_TYPE = new SettingCommand("SET_BATTERY_TYPE", "^S004BT");
    public static readonly SettingCommand SET_BATTERY_INSTALL_TIME = new SettingCommand("SET_BATTERY_INSTALL_TIME", "^S016BIT");
    public static readonly SettingCommand SET_Li_Fe_BATTERY_SELF_TEST_BY_CHARGED_AT_A_TIME = new SettingCommand("SET_Li_Fe_BATTERY_SELF_TEST_BY_CHARGED_AT_A_TIME", "^S009BST");
    public static readonly SettingCommand SET_AC_CHARGER_KEEP_BATTERY_VOLTAGE_SETTING = new SettingCommand("SET_AC_CHARGER_KEEP_BATTERY_VOLTAGE_SETTING", "^S016ACCB");
    public static readonly SettingCommand SET_BATTERY_TEMPERATURE_SENSOR_COMPENSATION = new SettingCommand("SET_BATTERY_TEMPERATURE_SENSOR_COMPENSATION", "^S007BTS");
    public static readonly SettingCommand SET_MAX_AC_CHARGING_CURRENT_FROM_AC = new SettingCommand("SET_MAX_AC_CHARGING_CURRENT_FROM_AC", "^S011MUCHGC");
    public static readonly SettingCommand SET_FEEDING_GRID_POWER_CALIBRATION = new SettingCommand("SET_FEEDING_GRID_POWER_CALIBRATION", "^S012FPADJ");
    public static readonly SettingCommand SET_BATTERY_DISCHARGE_MAX_CURRENT_IN_HYBRID_MODE = new SettingCommand("SET_BATTERY_DISCHARGE_MAX_CURRENT_IN_HYBRID_MODE", "^S009BDCM");
    public static readonly SettingCommand SET_FEED_IN_POWER_FACTOR = new SettingCommand("SET_FEED_IN_POWER_FACTOR", "^S008FPPF");
    public static readonly SettingCommand SET_ENABLE_DISABLE_PARALLEL_FOR_OUTPUT = new SettingCommand("SET_ENABLE_DISABLE_PARALLEL_FOR_OUTPUT", "^S008PALE");
    public static readonly SettingCommand SET_R_PHASS_FEEDING_GRID_POWER_CALIBRATION = new SettingCommand("SET_R_PHASS_FEEDING_GRID_POWER_CALIBRATION", "^S012FPRADJ");
    public static readonly SettingCommand SET_AUTO_ADJUST_PF_WITH_POWER = new SettingCommand("SET_AUTO_ADJUST_PF_WITH_POWER", "^S014AAPF");

    /// <summary>
    /// Declared after every instance because static field initializers run in textual order; placed
    /// above them, the list would be filled with nulls. It holds all 38 commands in declaration
    /// order. No two entries share a commandName or a value, so either can serve as a search key.
    /// </summary>
    public static readonly List<SettingCommand> settingCommands = new List<SettingCommand>()
    {
        SET_ENABLE_DISABLE_MACHINE_SUPPLY_POWER_TO_THE_LOADS,
        SET_ENABLE_DISABLE_STATUS,
        SET_DATE_TIME,
        SET_AC_INPUT_HIGHEST_VOLTAGE_FOR_FEEDING_POWER,
        SET_AC_INPUT_LOWEST_VOLTAGE_FOR_FEEDING_POWER,
        SET_AC_INPUT_HIGHEST_FREQUENCY_FOR_FEEDING_POWER,
        SET_AC_INPUT_LOWEST_FREQUENCY_FOR_FEEDING_POWER,
        SET_MAX_POWER_OF_FEEDING_GRID,
        SET_SOLAR_INPUT_HIGHEST_VOLTAGE,
        SET_SOLAR_INPUT_LOWEST_VOLTAGE,
        SET_SOLAR_INPUT_HIGHEST_MPPT_VOLTAGE,
        SET_SOLAR_INPUT_LOWEST_MPPT_VOLTAGE,
        SET_LCD_SLEEP_WAIT_TIME,
        SET_BATTERY_MAXIMUM_CHARGE_CURRENT,
        SET_BATTERY_MAXIMUM_CHARGE_VOLTAGE,
        SET_AC_INPUT_LONG_TIME_HIGHEST_AVERAGE_VOLTAGE,
        SET_BATTERY_DISCHARGE_VOLTAGE,
        SET_SOLAR_ENERGY_DISTRIBUTION_OF_PRIORITY,
        SET_ENEGRY_DISTRIBUTION,
        SET_MACHINE_MODEL,
        SET_CHANGABLE_PARAMETER_RESTORE_TO_DEFAULT_VALUE,
        SET_AC_OUTPUT_FREQUENCY,
        SET_AC_OUTPUT_RATED_VOLTAGE,
        SET_WAIT_TIME_FOR_FEED_POWER,
        SET_AC_CHARGE_TIME_BUCKET,
        SET_AC_SUPPLY_LOAD_TIME_BUCKET,
        SET_BATTERY_TYPE,
        SET_BATTERY_INSTALL_TIME,
        SET_Li_Fe_BATTERY_SELF_TEST_BY_CHARGED_AT_A_TIME,
        SET_AC_CHARGER_KEEP_BATTERY_VOLTAGE_SETTING,
        SET_BATTERY_TEMPERATURE_SENSOR_COMPENSATION,
        SET_MAX_AC_CHARGING_CURRENT_FROM_AC,
        SET_FEEDING_GRID_POWER_CALIBRATION,
        SET_BATTERY_DISCHARGE_MAX_CURRENT_IN_HYBRID_MODE,
        SET_FEED_IN_POWER_FACTOR,
        SET_ENABLE_DISABLE_PARALLEL_FOR_OUTPUT,
        SET_R_PHASS_FEEDING_GRID_POWER_CALIBRATION,
        SET_AUTO_ADJUST_PF_WITH_POWER
    };

}
