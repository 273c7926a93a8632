using System;
using System.Collections.Generic;

namespace EmulatorFrontend
{
    /// <summary>
    /// 游戏分类信息定义
    /// The game classes of config.xml in file order. A position here is the position of the
    /// matching list in Config.ListboxItemsArr and of the caption in the category tab.
    /// </summary>
    public class GameClassDef
    {
        private List<int> IdList = new List<int>();
        private List<String> NameList = new List<String>();

        /// <summary>
        /// 分类数量
        /// </summary>
        public int Count
        {
            get { return IdList.Count; }
        }

        /// <summary>
        /// Adds a class at the end. An id that is already there throws, which stops Config's
        /// initialisation.
        /// </summary>
        public void Add(int id, String name)
        {
            if (IdList.Contains(id))
            {
                throw new ArgumentException("游戏分类编号重复：" + id.ToString());
            }
            IdList.Add(id);
            NameList.Add(name);
        }

        /// <summary>
        /// Sets index to the position of id and returns true, or returns false and leaves index
        /// as it is when id is absent.
        /// </summary>
        public Boolean GetIndex(int id, ref int index)
        {
            int i = IdList.IndexOf(id);
            if (i < 0)
            {
                return false;
            }
            index = i;
            return true;
        }

        public int GetID(int index)
        {
            return IdList[index];
        }

        public String GetName(int index)
        {
            return NameList[index];
        }
    }
}
