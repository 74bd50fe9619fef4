using System;

namespace SnapDevelop.LicenseServices
{
    /// <summary>
    /// 在线形式的许可证数据
    /// </summary>
    internal struct OnlineLicenseData
    {
        /// <summary>
        /// 用户账户唯一标识, 在插件中的Data.sdl中有保存
        /// </summary>
        public string UserAccount { get; set; }
        /// <summary>
        /// 用户密码
        /// </summary>
        public string UserPassword { get; set; }

        /// <summary>
        /// 登陆状态(服务器计算)
        /// </summary>
        public Int32 LoginState { get; set; }
        /// <summary>
        /// 登陆时间(服务器计算)
        /// </summary>
        public Int64? LoginTime { get; set; }
        /// <summary>
        /// 退出登陆时间
        /// </summary>
        public Int64? LogoutTime { get; set; }
        /// <summary>
        /// 最后一次检查时间
        /// </summary>
        public Int64? LastCheckTime { get; set; }
        /// <summary>
        /// 允许脱机运行天数(服务器计算)
        /// </summary>
        public Int32 AllowNoInternetDays { get; set; }
        /// <summary>
        /// 许可证类型编码
        /// </summary>
        public string EditType { get; set; }
        /// <summary>
        /// 许可证起始日期(服务器计算)
        /// </summary>
        public Int64? StartTime { get; set; }
        /// <summary>
        /// 许可证计算到期日期(服务器计算)
        /// </summary>
        public Int64? ExpireTime { get; set; }
        /// <summary>
        /// 许可证到期显示的日期(服务器计算)(比ExpireTime大几天)
        /// </summary>
        public Int64? ExpireTimeDisplay { get; set; }
        /// <summary>
        /// 已经用过的小时数(服务器计算)
        /// </summary>
        public Int64? HoursOfUsed { get; set; }
        /// <summary>
        /// 是否弹出过许可证到期提示(许可证到期日期-提前提醒日期ExpireRemindDay)
        /// </summary>
        public Int32 ExpireRemindFlag { get; set; }
        /// <summary>
        /// 记录距离上次已提示的时间, 用于下次提示是否再次弹出.
        /// </summary>
        public Int32? RemindCyle { get; set; }
        /// <summary>
        /// 最后一次提示的时间点
        /// </summary>
        public Int64? LastRemindTime { get; set; }
        /// <summary>
        /// 没有联网用许可证时，允许的最
        /// </summary>
        public Int32? NoInternetOverAllowDays { get; set; }
    }

    /// <summary>
    /// 离线形式
    /// </summary>
    internal struct OfflineLicenseData
    {
        /// <summary>
        /// 用户账户唯一标识, 在插件中的Data.sdl中有保存
        /// </summary>
        public string UserAccount { get; set; }
        /// <summary>
        /// 用户密码
        /// </summary>
        public string UserPassword { get; set; }
        /// <summary>
        /// 激活状态
        /// </summary>
        public Int32 ActiveState { get; set; }
        /// <summary>
        /// 激活时间
        /// </summary>
        public Int64 ActiveTime { get; set; }
        /// <summary>
        /// 许可证类型编码
        /// </summary>
        public string EditType { get; set; }
        /// <summary>
        /// 许可证起始日期(服务器计算)
        /// </summary>
        public Int64? StartTime { get; set; }
        /// <summary>
        /// 许可证计算到期日期(服务器计算)
        /// </summary>
        public Int64? ExpireTime { get; set; }
        /// <summary>
        /// 许可证到期显示的日期(服务器计算)(比ExpireTime大几天)
        /// </summary>
        public Int64? ExpireTimeDisplay { get; set; }
        /// <summary>
        /// 已经用过的小时数(服务器计算)
        /// </summary>
        public Int64? HoursOfUsed { get; set; }
        /// <summary>
        /// 记录距离上次已提示的时间, 用于下次提示是否再次弹出.
        /// </summary>
        public Int32? RemindCyle { get; set; }
        /// <summary>
        /// 最后一次提示的时间点
        /// </summary>
        public Int64? LastRemindTime { get; set; }

        /// <summary>
        /// Unlike the other counters this one is not nullable, so an absent value reads as 0.
        /// </summary>
        public Int32 RemindDaysBeforeExpire { get; set; }
    }

}
