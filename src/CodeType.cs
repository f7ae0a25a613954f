/// <summary>
/// Purchase or SDK result codes: 0 cancel, 1 success, 2 failed, 2xx specific errors, 999 unknown.
/// </summary>
public enum CodeType
{
    Failed = 2,
    Success = 1,
    Cancel = 0,
    Error_UserError = 205,
    Error_MissOrder = 203,
    Error_PluginError = 204,
    Error_Network = 202,
    Error_CreatOrder = 206,
    Error_NotFindLibrary = 207,
    Error_Own = 208,
    Error_Unknow = 999//failed
}
