/// <summary>
/// Energy bar periods: the message ids of the power-generated requests, as GeneratePG gets them
/// back with the reply.
/// </summary>
public class GeneratePowerGenerateData {
    public const int POWER_GENERATED_DATA_TYPE_MONTH = Define.COMMAND_GET_AVG_POWER_GENERATE_DAILY;
    public const int POWER_GENERATED_DATA_TYPE_ALL = Define.COMMAND_GET_AVG_POWER_GENERATE_MONTHLY;
}
