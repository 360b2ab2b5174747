using System.Collections.Generic;
namespace game
{
    public static class ProfileProperty
    {
        /// <summary>
        /// Caches formatted key names so each name/id pair is formatted only once; the cache is
        /// never cleared.
        /// </summary>
        private static readonly Dictionary<NameProperty, string> profilePropertyDictonary = new Dictionary<NameProperty, string>();
        private static readonly string _firstPuzzleName = "first_puzzle";
        private static readonly string _levelAttetionName = "puzzle_attention";
        /// <summary>
        /// Key templates take an id, for example level{0}_medal with 3 gives "level3_medal".
        /// </summary>
        private static readonly string _levelMedalName = "level{0}_medal";
        private static readonly string _owlName = "Owl({0})";
        private static readonly string _itemUnclock = "Unlock({0})";
        
        /// <summary>
        /// узнает, был уже открыт предмет
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool GetUnlockItem(int id)
        {
            return ProfileManager.GetProperty(GetNameProperty(_itemUnclock, id)) > 0;
        }

        /// <summary>
        /// открывает предмет
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isComplete"></param>
        public static void SetUnlockItem(int id, bool isComplete)
        {
            var value = isComplete ? 1 : 0;
            ProfileManager.SetProperty(GetNameProperty(_itemUnclock, id), value);
        }


        /// <summary>
        /// Узнает по id уровня, какую и наличие награды
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetLevelMedal(int id)
        {
            // The raw stored value, whose meaning as a medal type is set by callers.
            return ProfileManager.GetProperty(GetNameProperty(_levelMedalName, id));
        }

        /// <summary>
        /// Устанавливает награду для указанного уровня
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        public static void SetLevelMedal(int id, int value)
        {
            ProfileManager.SetProperty(GetNameProperty(_levelMedalName, id), value);
        }

        /// <summary>
        /// Возвращает уровень открытой филинов для указанного id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetOwlLevel(int id)
        {
            return ProfileManager.GetProperty(GetNameProperty(_owlName, id));
        }

        /// <summary>
        /// устанавливает уровень открытой филинов для указанного id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        public static void SetOwlLevel(int id, int value)
        {
            ProfileManager.SetProperty(GetNameProperty(_owlName, id), value);
        }

        /// <summary>
        /// проверяет, были ли пройдены головоломки
        /// </summary>
        /// <returns></returns>
        public static int GetCompleteFirstPuzzle()
        {
            return ProfileManager.GetProperty(_firstPuzzleName);
        }

        /// <summary>
        /// сохраняет состояние головоломок
        /// </summary>
        /// <param name="isComplete"></param>
        public static void SetCompleteFirstPuzzle(bool isComplete)
        {
            var value = isComplete ? 1 : 0;
            ProfileManager.SetProperty(_firstPuzzleName, value);
        }

        /// <summary>
        /// достает значение по ачивке
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetAchiment(string name)
        {
            // Achievement names are used directly as property keys, so they share the key space
            // with the templated names above.
            return ProfileManager.GetProperty(name);
        }

        /// <summary>
        /// Сохранение ачивки
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static void SetAchiment(string name, int value)
        {
            ProfileManager.SetProperty(name, value);
        }

        /// <summary>
        /// проверяет отображения привлекательности значка головоломок
        /// </summary>
        /// <returns></returns>
        public static int GetPuzzleAttetion()
        {
            return ProfileManager.GetProperty(_levelAttetionName);
        }

        /// <summary>
        /// устанавливает привлекательность значка головоломок
        /// </summary>
        /// <param name="isAttetion"></param>
        public static void SetPuzzleAttetion(bool isAttetion)
        {
            var value = isAttetion ? 1 : 0;
            ProfileManager.SetProperty(_levelAttetionName, value);
        }

        private static string GetNameProperty(string prop, int index)
        {
            var props = new NameProperty(prop, index);
            if (profilePropertyDictonary.TryGetValue(props, out string valuName))
            {
                return valuName;
            }
            else
            {
                valuName = props.GetName();
                profilePropertyDictonary.Add(props, valuName);
                return valuName;
            }
        }

    }
}
