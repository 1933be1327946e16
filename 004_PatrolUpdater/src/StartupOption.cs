namespace PatrolUpdater
{
    /// <summary>
    /// 更新程序的启动参数
    /// </summary>
    public enum StartupOption
    {
        /// <summary>检查更新(无参数时)</summary>
        Check,
        /// <summary>下载更新(由客户端启动)</summary>
        Download,
        /// <summary>安装更新(Install 升级压缩包路径)</summary>
        Install
    }
}
