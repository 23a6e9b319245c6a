/// <summary>
/// Analytic periods: the message ids of the averaged-status requests, as GraphDataGenerator gets
/// them back with the reply.
/// </summary>
public class GenerateData {
    public const int GENERATE_DATA_TYPE_DAY = Define.COMMAND_GET_AVG_STATUS_HOURLY;
    public const int GENERATE_DATA_TYPE_MONTH = Define.COMMAND_GET_AVG_STATUS_DAILY;
    public const int GENERATE_DATA_TYPE_YEAR = Define.COMMAND_GET_AVG_STATUS_MONTHLY;
}
