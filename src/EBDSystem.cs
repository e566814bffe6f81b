/*
 * Resolves the fixed file locations the application reads: the command library next to the loaded
 * assembly, and the seed files, templates and dgnlib folders under a shared application-data root.
 * Each property builds its path afresh from InstallPath or AppDataPath on every read. None of them
 * checks that the file or folder exists. The single instance is reached through Instance.
 */
using System;
using System.IO;

namespace milavan.BIMDesign.Core
{
    public class EBDSystem
    {
        private static EBDSystem mEBDSystem;
        public static EBDSystem Instance
        {
            get
            {
                // The instance is created on the first read of Instance and reused afterwards. The
                // class has no other fields, so the instance carries no state of its own.
                if (EBDSystem.mEBDSystem == null)
                {
                    EBDSystem.mEBDSystem = new EBDSystem();
                }
                return EBDSystem.mEBDSystem;
            }
        }


        /// <summary>
        /// 程序安装目录
        /// </summary>
        public string InstallPath
        {
            get
            {
                // Uses the directory of the assembly that defines this class, so the result
                // follows wherever that assembly was loaded from, not the process's working
                // directory.
                return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(EBDSystem)).Location);
            }
        }

        /// <summary>
        /// 命令库文件
        /// </summary>
        public string EBDCommandFile
        {
            get
            {
                return System.IO.Path.Combine(this.InstallPath, "milavanBIMDesignCommand.dgnlib");
            }
        }

        public string AppDataPath
        {
            get
            {
                // CommonApplicationData is machine-wide, so every user gets the same AppDataPath,
                // with two nested folders appended to it.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                return System.IO.Path.Combine(path, "milavan","milavanBIMDesign");
            }
        }

        /// <summary>
        /// 二维种子文件
        /// </summary>
        public string TwoSeedFile
        {
            get
            {
                // The four seed file properties differ only in file name, and all of them sit in
                // the Seed subfolder of AppDataPath.
                return Path.Combine(this.AppDataPath, "Seed", "Seed2D.dgn");
            }
        }

        /// <summary>
        /// 三维种子文件
        /// </summary>
        public string ThreeDSeedFile
        {
            get
            {
                return Path.Combine(this.AppDataPath, "Seed", "Seed3D.dgn");
            }
        }


        /// <summary>
        /// 城铁隧道二维种子文件
        /// </summary>
        public string OpenRailTwoSeedFile
        {
            get
            {
                return Path.Combine(this.AppDataPath, "Seed", "Seed2D_OpenRail.dgn");
            }
        }

        /// <summary>
        /// 城铁隧道三维种子文件
        /// </summary>
        public string OpenRailThreeDSeedFile
        {
            get
            {
                return Path.Combine(this.AppDataPath, "Seed", "Seed3D_OpenRail.dgn");
            }
        }

        public string AppDataTemplatesPath
        {
            get
            {
                return Path.Combine(this.AppDataPath, "Templates");
            }
        }

        /// <summary>
        /// 默认模板文件
        /// </summary>
        public string ITLTempalteFile
        {
            get
            {
                return Path.Combine(this.AppDataTemplatesPath, "Civil CSDRailTemplates Metric.itl");
            }
        }


        public string DgnlibTempaltePath
        {
            get
            {
                return Path.Combine(this.AppDataPath, "dgnlib");
            }
        }
    }
}
