/*
 * Sets up local storage: the settings database, the business database from given SQL strings, and
 * one Createt_ method per table. Createt_t_menu also receives SQL strings, and DeleteTable is
 * included.
 */
using System.Collections.Generic;

namespace Recreation.IService
{
    /// <summary>
    /// SysInitService 的接口
    /// </summary>
    public interface ISysInitService
    {
        void InitThisSettingDB();

        void InitBusinessDB(List<string> sqls);

        void Createt_t_SystemSettingConfig();

        void Createt_t_Album();

        void Createt_t_AlbumBackup();

        void Createt_t_AllAsset();

        void Createt_t_DownInfo();

        void Createt_t_IncConfig();

        void Createt_t_menu(List<string> sqls);

        void Createt_t_UploadInfo();

        void DeleteTable();
    }
}
