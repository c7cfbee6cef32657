namespace Constants
{
    public class Serial
    {
        #region Строковые константы серийного номера

        /// <summary>
        /// Text form of DATE_OF_COMPIL. Keep both values equal when changing either one.
        /// </summary>
        public const string IDS_DATE_OF_COMPIL = "7578";
        public const string IDS_DEMO_SERIAL_NUMBER = "531866-154372584658090075903641";
        public const string IDS_OPEN_E = "782527963587";
        public const string IDS_OPEN_N = "612382861314621032087833";

        #endregion

        #region Числовые константы серийного номера

        public const int DATE_OF_COMPIL = 7578;
        /// <summary>
        /// The four parts sum to DATE_OF_COMPIL: 7000 + 500 + 70 + 8 = 7578.
        /// </summary>
        public const int DATE_OF_COMPIL_0 = 7000;	// 7000
        public const int DATE_OF_COMPIL_1 = 500;
        public const int DATE_OF_COMPIL_2 = 70;
        public const int DATE_OF_COMPIL_3 = 8;
        /// <summary>
        /// Licence types are single-bit flags, so they can be combined in one mask. Each new type
        /// needs an unused power of two.
        /// </summary>
        public const int AGREMENT_TYPE_CLIENT_LIGHT = 4;
        public const int AGREMENT_TYPE_CLIENT = 8;
        public const int AGREMENT_TYPE_BARS_SERVER = 16;
        public const int AGREMENT_TYPE_CONVERT = 32;
        public const int AGREMENT_TYPE_BARS = 128;
        public const int AGREMENT_TYPE_BARS_FILTER = 64;
        public const int AGREMENT_TYPE_BARS_DATA = 2;
        public const int AGREMENT_TYPE_ADV_BARS = 256;

        #endregion

        #region Константы генератора серийного номера для Администратора

        public const string IDS_Adm_OPEN_E = "3462650971";
        public const string IDS_Adm_OPEN_N = "14263502804997887741";
        /// <summary>
        /// These administrator flags are a separate bit space. Value 2 also appears in
        /// AGREMENT_TYPE_BARS_DATA, so never mix the two masks.
        /// </summary>
        public const int AGREMENT_TYPE_Adm_ENABLE = 1;
        public const int AGREMENT_TYPE_Adm_EXPORT_CRONOS = 2;
        public const int AGREMENT_TYPE_Adm_EXPORT_PHOTOUCH = 4;

        #endregion
    }
}
