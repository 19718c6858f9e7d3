using System;
using System.IO;

namespace PrinterPreview
{
    /// <summary>
    /// Singleton 패턴으로 작성된 실행시점 설정을 다루고 저장시키는 클래스
    /// 
    /// 유일한 인스턴스 : GetInstance()
    /// </summary>
    public sealed class CLRuntimeSettings
    {
        /// <summary>
        /// 유일한 인스턴스
        /// </summary>
        private static CLRuntimeSettings instance;
        private static readonly object padlock = new object();
        private string m_ActualClientLanguage;
        public string ActualClientLanguage
        {
            get { return m_ActualClientLanguage; }
            set { m_ActualClientLanguage = value; }
        }
        /// <summary>
        /// 실행시점 설정을 담고 있는 파일의 전체경로
        /// </summary>
        private string settingFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\sample vendor\\GalviTro 2008 Client\\RuntimeSettings.dat";

        private CLRuntimeSettings() { }

        /// <summary>
        /// 유일한 인스턴스를 반환
        /// </summary>
        /// <returns>유일한 인스턴스</returns>
        public static CLRuntimeSettings GetInstance()
        {
            // The check and the load share one lock, so concurrent first callers create one
            // instance and none sees it before it is loaded.
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new CLRuntimeSettings();
                    // Load writes through the static instance field, so the field must be assigned
                    // before this call. Its false result is ignored: on failure the instance is
                    // still returned with the language left null.
                    instance.Load();
                }
                return instance;
            }
        }

        /// <summary>
        /// 현재 상태를 settingFile에 저장
        /// 파일 이름 : RuntimeSettings.dat
        /// </summary>
        /// <returns>저장이 완료되면 true, 그렇지 않으면 false</returns>
        public bool Save()
        {
            try
            {
                // The file is deleted first so the written file holds only the current key;
                // deleting a missing file does not throw.
                File.Delete(settingFile);
                XMLFileIO2 file = new XMLFileIO2(settingFile);

                file.WriteString("Common", "ActualClientLanguage", ActualClientLanguage);
                file.Save();

                return true;
            }
            catch (Exception e)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(e.Message, "CLRuntimeSettings.Save", Logwriter.CLLogwriter.LogFileType.ClientErrorLog);
                return false;
            }
        }

        /// <summary>
        /// settingFile에 저장된 상태로 객체 변수를 로드
        /// 
        /// settingFile이 잘못된(null, empty 등) 경우 Exception 발생 가능성이 존재
        /// </summary>
        /// <returns>로드가 완료되면 true, 그렇지 않으면 false</returns>
        public bool Load()
        {
            try
            {
                XMLFileIO2 file = new XMLFileIO2(settingFile);

                instance.ActualClientLanguage = file.ReadString("Common", "ActualClientLanguage", null);

                return true;
            }
            catch (Exception e)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(e.Message, "CLRuntimeSettings.Load", Logwriter.CLLogwriter.LogFileType.ClientErrorLog);
                return false;
            }
        }


    }
}
