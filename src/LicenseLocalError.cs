namespace SnapDevelop.LicenseServices
{
    //授权错误，可用授权证书的签发或者网络异常造成错误引起
    public enum LicenseLocalError
    {
        /// <summary>
        /// Codes returned by the native library. Only Success is 0; every failure is 100 or above,
        /// so a zero test means success.
        /// </summary>
        Success             = 0     ,
        Unknow              = 100,
        ResponseInvalid     = 101   , //返回结果无效，授权被下载、修改、破坏等。该情况出现，SDS应拒绝授权信息，需用户重新登陆授权服务器
        ResponseExpired     = 102   , //返回结果已过期，授权被下载、修改、破坏等。该情况出现，SDS应拒绝授权信息，需用户重新登陆授权服务器
        AccountMismatched   = 103   , //账户不匹配 内部错误
        MachineCodeMismatched=104   , //设备码不匹配
        ProductVersionMismatched=105, //产品版本不匹配 主版本有大的升级造成
        ProductTypeMismatched=106   , //产品类型不匹配
        /// <summary>
        /// Login treats this code alone as "server unreachable" and falls back to the backup server
        /// and then to the cached license.
        /// </summary>
        HttpError           = 107    , //Http请求错误，网络错误
        IllegalTrial        = 108   ,//试用期不合法，时间被修改
        AlreadyActived      = 109   ,//已经是授权许可，不需要试用期
        BufferToolSmall     = 110   ,//传入的字符缓冲区太小
        BufferError         = 111   ,//传入的指针是空值
        NotInitialzed       = 112   ,//没有调用LicenseInit初始化
        InvalidParament     = 113   ,//无效的参数
        InvalidResult       = 114,//返回的结果无效
        /// <summary>
        /// Switched handles this code by logging in first and then switching.
        /// </summary>
        UserNotLogined      = 115, //账户未登陆
        LicenseNotActivated = 116, //未激活导致登陆失败, Code: 5061
        ValidLicenseNotFound= 117, //账户没有可用授信，Code: 5062
        SaveDataFailed      = 118, //保存数据失败

    }

    //授权错误，可用授权证书的签发或者网络异常造成错误引起
    public enum LicenseServerError
    {
        /// <summary>
        /// Server codes come from the response JSON and are read only after the local call returned
        /// Success.
        /// </summary>
        Unknow                  = -1,         //用于内部处理
        Success                 = 0   ,       //成功
        DecryptFailed           = 1000,      //解密失败
        ParamentInvalid         = 1001,      //参数无效
        AccountInvalid          = 1002,       //账户格式性无效
        PasswordIncorent        = 1003,       //密码不正确
        PeriodIllegal           = 1004,       //规定时间非法
        LicenseExpired          = 1005,       //授权已经过期
        AlreadyLogined          = 1006,       //已经登陆不需要重复糊状太你
        NotLogined              = 1007,       //没有登陆
        LicenseDisabled         = 1008,       //授信被禁用
        ValiedLicenseNotFound   = 1009,     //没有有效授信
        CurrentLicenseNotFound  = 1010,     //指定的授信没有找到
        TrialLicenseNotFound    = 1011,     //试用授信没有找到
        MachineInfoMismatched   = 1012,     //设备信息不匹配
        RenewdLicenseNotFound   = 1013,     //没有找到升级授信
        NotUsingBackupServer    = 1014,     //没有使用备份服务器
        NotSupportMultiVersion  = 1015,     //不支持多版本
        /// <summary>
        /// Not sent by the server here; the client sets it itself when the server call worked but
        /// the local license could not be updated.
        /// </summary>
        LoginOtherPlace         = 10000,    //用户在其它地方登陆

    }

}
