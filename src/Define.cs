/*
 * Integer command codes from 2 through 13, one distinct value per request kind, held as constants
 * on a MonoBehaviour so other code can read them as Define.COMMAND_... without an instance.
 */
using UnityEngine;

public class Define : MonoBehaviour {

    public const int COMMAND_GET_LAST_STATUS = 2;
    public const int COMMAND_LOG_IN = 3;
    public const int COMMAND_GET_AVG_STATUS = 4;
    public const int COMMAND_PING = 5;
    public const int COMMAND_GET_AVG_STATUS_HOURLY = 6;
    public const int COMMAND_GET_AVG_STATUS_DAILY = 7;
    public const int COMMAND_GET_AVG_STATUS_MONTHLY = 8;
    public const int COMMAND_GET_AVG_POWER_GENERATE_DAILY = 9;
    public const int COMMAND_GET_AVG_POWER_GENERATE_MONTHLY = 10;
    public const int COMMAND_SETTING = 11;
    public const int COMMAND_CHANGE_PASSWORD = 12;
    public const int COMMAND_DAY_PEAK = 13;
}
