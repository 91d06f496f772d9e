namespace BarCodeOneClick_PT980
{
    /// <summary>
    /// 描述 PDA连接状态
    /// </summary>
    public enum PDAConnectionState
    {
        /// <summary>
        /// 未连接
        /// </summary>
        UnConnected,
        /// <summary>
        /// 已经连接
        /// </summary>
        Connected,
        /// <summary>
        /// 正在连接
        /// </summary>
        Connecting,
        /// <summary>
        /// 正在上传
        /// </summary>
        Uploading,
        /// <summary>
        /// 正在下载
        /// </summary>
        Downloading
    }
}
