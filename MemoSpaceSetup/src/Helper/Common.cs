/*
 * The setup's embedded install configuration (Helper/InstallApp.config): the programs the setup
 * can install, which of them this build installs, and the window that installs it.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace MemoSpace_Setup.Helper
{
    public class Common
    {
        /// <summary>
        /// 本次安装的程序
        /// </summary>
        public static ProgramsEntity InstallEntity { get; set; }

        /// <summary>
        /// 读取嵌入的安装配置
        /// </summary>
        public static InstallEntity GetSysInstallConfig(string resourceName)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                return (InstallEntity)new XmlSerializer(typeof(InstallEntity)).Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// 安装配置
    /// </summary>
    public class InstallEntity
    {
        public string UsingProgramName { get; set; }

        public List<ProgramsEntity> ListPrograms { get; set; }
    }

    /// <summary>
    /// 可安装的程序
    /// </summary>
    public class ProgramsEntity
    {
        public string ProgramName { get; set; }

        /// <summary>
        /// 安装窗口
        /// </summary>
        public string StartupUri { get; set; }
    }
}
