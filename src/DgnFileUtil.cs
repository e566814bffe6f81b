/*
 * DGN file helpers that load every model of a file, save a file to a new path in V8 format, and
 * collect every file reachable through reference attachments. A disposable wrapper opens a file
 * from disk and exposes its models. On disposal it processes changes and releases the file. The
 * attachment search walks each model's attachments via GetFileAllModel and recurses into attached
 * files with one shared visited list. Dispose releases the file, so models taken from the wrapper
 * are used before it runs.
 */
using System;
using System.Collections.Generic;
using Bentley.DgnPlatformNET;
using System.IO;

namespace milavan.BIMDesign.Core
{
    public class DgnFileUtil
    {

        public static List<DgnModel> GetFileAllModel(DgnFile file)
        {
            List<DgnModel> mlist = new List<DgnModel>();
            foreach (ModelIndex index in file.GetModelIndexCollection())
            {
                Bentley.DgnPlatformNET.StatusInt status;
                // A model is kept whenever a non-null model comes back, whatever the status.
                DgnModel model = file.LoadRootModelById(out status, (ModelId)index.Id);
                if (model != null)
                {
                    mlist.Add(model);
                }
            }
            return mlist;
        }





        public static bool SaveAs(DgnFile source, string targefullPath, bool DeleteIfExit = true)
        {
            // Writes a copy in V8 format and reports whether the save returned Success.
            if (source.DoSaveTo(targefullPath, DgnFileFormatType.V8) == StatusInt.Success)
                { 
                    return true;
                }
                return false;
            
        }


        /// <summary>
        /// 获取一个文件下面的所有引用文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static List<DgnFile> GetAllRefDgnFile(DgnFile file, List<string> visited = null)
        {
            List<DgnFile> DgnFileList = new List<DgnFile>();
            if (visited == null)
            {
                // The root file's name seeds the visited list. The same list is passed down every
                // recursion, so each file is entered at most once.
                visited = new List<string> { file.GetFileName() };
            }
            foreach (DgnModel model in GetFileAllModel(file))
            {
                foreach (DgnAttachment att in model.GetDgnAttachments())
                {
                    DgnFile attachedFile = att.GetDgnFile();
                    // Attachments that point back to this file, or to any file already reached from
                    // the root, are skipped, so files that reference each other end the search.
                    // Duplicates are removed by Contains.
                    if (attachedFile != null && attachedFile.GetFileName() != file.GetFileName() && !visited.Contains(attachedFile.GetFileName()))
                    {
                        visited.Add(attachedFile.GetFileName());
                        // The result is depth-first: an attached file is listed before the files
                        // it references in turn.
                        if (!DgnFileList.Contains(attachedFile))
                        {
                            DgnFileList.Add(attachedFile);
                        }
                        foreach (DgnFile referencedFile in GetAllRefDgnFile(attachedFile, visited))
                        {
                            if (!DgnFileList.Contains(referencedFile))
                            {
                                DgnFileList.Add(referencedFile);
                            }
                        }
                    }

                }
            }
            return DgnFileList;
        }

        /// <summary>
        /// Opens a DGN file for the lifetime of the object. Each constructor step stops quietly on
        /// failure, leaving IsValid false.
        /// </summary>
        public class KSJUOpenDgnFile : IDisposable
        {
            private DgnFile pDgn;
            /// <summary>
            /// Starts as Error, so any early return in the constructor leaves the wrapper invalid.
            /// </summary>
            private Bentley.DgnPlatformNET.StatusInt mLoadStatus = Bentley.DgnPlatformNET.StatusInt.Error;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="fullPath"></param>
            public KSJUOpenDgnFile(string fullPath, DgnFileOpenMode openMode = DgnFileOpenMode.ReadOnly)
            {
                // A missing path, or a failed document or file creation, leaves pDgn null. A
                // failed load leaves pDgn set but mLoadStatus not Success.
                if (!File.Exists(fullPath))
                {
                    return;
                }
                DgnDocument dgndoc = DgnDocument.CreateForLocalFile(fullPath);
                if (dgndoc == null)
                {
                    return;
                }
                pDgn = DgnFile.Create(dgndoc, openMode).DgnFile;
                if (pDgn == null)
                {
                    return;
                }
                pDgn.LoadDgnFile(out mLoadStatus);
                if (StatusInt.Success == mLoadStatus)
                {
                    // The dictionary model is filled only after a successful load.
                    pDgn.FillDictionaryModel();
                }
            }

            /// <summary>
            /// 得到打开的DgnFile对象
            /// </summary>
            public DgnFile DgnFile { get { return pDgn; } }

            /// <summary>
            /// 文件是否打开成功
            /// </summary>
            public bool IsValid { get { return pDgn != null && StatusInt.Success == mLoadStatus; } }

            /// <summary>
            /// Dispose
            /// </summary>
            public void Dispose()
            {
                // Changes are processed only when the load succeeded; a created file is always released.
                if (StatusInt.Success == mLoadStatus)
                {
                    pDgn.ProcessChanges(DgnSaveReason.WorkingSetCommandComplete);
                }
                if (pDgn != null)
                {
                    pDgn.Release();
                }
            }

            /// <summary>
            /// 获取文件内的供活动模型
            /// </summary>
            /// <returns></returns>
            public List<DgnModel> GetModels()
            {
                List<DgnModel> models = new List<DgnModel>();
                // An invalid wrapper returns an empty list rather than null.
                if (!IsValid)
                {
                    return models;
                }
                models = DgnFileUtil.GetFileAllModel(pDgn);
                return models;
            }

            public DgnModel GetModelByName(string modelName)
            {
                if (!IsValid)
                {
                    return null;
                }
                ModelId modelId = ModelId.kInvalidModelId;
                // A null or empty name selects the file's default model.
                if (string.IsNullOrEmpty(modelName))
                {
                    modelId = pDgn.DefaultModelId;
                }
                else
                {
                    modelId = pDgn.FindModelIdByName(modelName);
                }
                // A name the file does not contain yields kInvalidModelId and so null.
                if (ModelId.kInvalidModelId == modelId)
                {
                    return null;
                }
                Bentley.DgnPlatformNET.StatusInt nStatus = StatusInt.Error;
                DgnModel model = pDgn.LoadRootModelById(out nStatus, modelId);
                return model;
            }
        }
    }
}
