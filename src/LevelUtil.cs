/*
 * Looks up levels by name in a model's or the active file's level cache, and creates a missing
 * level in the active file. FindLevelIdByName chains these calls. It calls FindOrCreateLevelByName
 * with no model, so the active model is searched and a new displayed level is created and written
 * if none is found. When that fails, it falls back to the active level id.
 */
using Bentley.DgnPlatformNET;

namespace milavan.BIMDesign.Core
{
    /// <summary>
    ///     图层 相关方法
    /// </summary>
    public static class LevelUtil
    {
        /// <summary>
        ///     根据图层名， 从指定model 查找图层
        /// </summary>
        /// <param name="levelname"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LevelHandle FindLevelByName(string levelname, DgnModel model)
        {
            if (model == null)
            {
                // A null model means the active model is searched.
                model = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnModel();  //只有3d 可能返回null?
            }
            LevelCache cache = model.GetLevelCache();
            if (cache == null)
            {
                return null;
            }
            return cache.GetLevelByName(levelname);
        }

        /// <summary>
        ///     从文件里查找 按图层名查找
        /// </summary>
        /// <param name="levelname"></param>
        /// <returns></returns>
        public static LevelHandle FindLevelByName(string levelname)
        {
            FileLevelCache cache = GeneralUtil.ActiveFile.GetLevelCache();
            if (cache != null)
            {
                // The handle is returned only when IsValid is true; otherwise the result is null.
                LevelHandle lh = cache.GetLevelByName(levelname, true);
                if (lh.IsValid)
                {
                    return lh;
                }
            }
            return null;
        }

        /// <summary>
        ///     按图层名 中查找图层 如果不存在 则在系统文件中增建该图层 返回创街成功的图层
        /// </summary>
        /// <param name="levelname"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static LevelHandle FindOrCreateLevelByName(string levelname, DgnModel model)
        {
            LevelHandle lh = FindLevelByName(levelname, model);
            // A missing level is always created in the active file's cache, even when a different
            // model was searched.
            if (lh == null || !lh.IsValid)
            {
                DgnFile dgnFile = Bentley.MstnPlatformNET.Session.Instance.GetActiveDgnFile();
                FileLevelCache cache = dgnFile.GetLevelCache();
                EditLevelHandle newLevel = cache.CreateLevel(levelname);
                if (!newLevel.IsValid)
                {
                    return null;
                }
                newLevel.Display = true;
                // The cache is written right after creation so the new level is saved in the file.
                // A write error returns null even though the level was already created in the
                // cache.
                Bentley.DgnPlatformNET.LevelCacheErrorCode ecode = cache.Write();
                if (ecode != Bentley.DgnPlatformNET.LevelCacheErrorCode.None)
                {
                    return null;
                }

                return newLevel;
            }
            return lh;
        }
        /// <summary>
        ///     按图层名 查找图层的 level id 如果不存在 则创建并且返回
        /// </summary>
        /// <param name="levelname"></param>
        /// <returns></returns>
        public static LevelId FindLevelIdByName(string levelname)
        {
            LevelHandle lh = FindOrCreateLevelByName(levelname, null);
            if (lh == null)
            {
                // If the level can be neither found nor created, the active level id is returned,
                // so the result is never left unset.
                return Bentley.MstnPlatformNET.Settings.ActiveLevelId;
            }
            return lh.LevelId;
        }


        



    }
}
