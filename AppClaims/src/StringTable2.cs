/*
 * Loads ninety-two text values from ResourceStrings by integer key and exposes them as static
 * read-only fields, so callers read a plain field instead of repeating the lookup. The static
 * constructor fills every field in one pass the first time any member of StringTable2 is touched.
 * Each field gets its value from exactly one GetString call, and the shown code assigns each field
 * nowhere else.
 */
namespace App.Claims {
    /// <summary>
    /// Being static, the class can't be instantiated. Its type initializer runs at most once per
    /// application domain. If any GetString call in the constructor throws, the runtime does not
    /// retry: every later access to any field raises TypeInitializationException for the rest of
    /// the process.
    /// </summary>
    internal static class StringTable2 {
        /// <summary>
        /// Readonly means only the static constructor can assign these fields. The runtime
        /// completes that constructor before any outside code reads a field, so callers never see
        /// an unfilled slot. Field numbering follows declaration order, not key order: Text001
        /// reads key 150271 while Text002 reads 157018, so the key passed for a field can't be
        /// inferred from its neighbours.
        /// </summary>
        public static readonly string Text001;

        public static readonly string Text002;

        public static readonly string Text003;

        public static readonly string Text004;

        public static readonly string Text005;

        public static readonly string Text006;

        public static readonly string Text007;

        public static readonly string Text008;

        public static readonly string Text009;

        public static readonly string Text010;

        public static readonly string Text011;

        public static readonly string Text012;

        public static readonly string Text013;

        public static readonly string Text014;

        public static readonly string Text015;

        public static readonly string Text016;

        public static readonly string Text017;

        public static readonly string Text018;

        public static readonly string Text019;

        public static readonly string Text020;

        public static readonly string Text021;

        public static readonly string Text022;

        public static readonly string Text023;

        public static readonly string Text024;

        public static readonly string Text025;

        public static readonly string Text026;

        public static readonly string Text027;

        /// <summary>
        /// Text029 shares its lookup key with Text040. The two fields are filled by separate
        /// GetString calls with the same argument, 152325, so changing one assignment does not
        /// change the other.
        /// </summary>
        public static readonly string Text028;

        public static readonly string Text029;

        public static readonly string Text030;

        public static readonly string Text031;

        public static readonly string Text032;

        public static readonly string Text033;

        public static readonly string Text034;

        public static readonly string Text035;

        public static readonly string Text036;

        public static readonly string Text037;

        public static readonly string Text038;

        /// <summary>
        /// Reads the same key as Text029 (see the assignment below), so whatever ResourceStrings
        /// returns for 152325 appears under both names.
        /// </summary>
        public static readonly string Text039;

        public static readonly string Text040;

        public static readonly string Text041;

        public static readonly string Text042;

        public static readonly string Text043;

        public static readonly string Text044;

        public static readonly string Text045;

        public static readonly string Text046;

        public static readonly string Text047;

        public static readonly string Text048;

        public static readonly string Text049;

        public static readonly string Text050;

        public static readonly string Text051;

        public static readonly string Text052;

        public static readonly string Text053;

        public static readonly string Text054;

        public static readonly string Text055;

        public static readonly string Text056;

        public static readonly string Text057;

        public static readonly string Text058;

        public static readonly string Text059;

        public static readonly string Text060;

        public static readonly string Text061;

        public static readonly string Text062;

        public static readonly string Text063;

        public static readonly string Text064;

        public static readonly string Text065;

        public static readonly string Text066;

        public static readonly string Text067;

        public static readonly string Text068;

        public static readonly string Text069;

        public static readonly string Text070;

        public static readonly string Text071;

        public static readonly string Text072;

        public static readonly string Text073;

        public static readonly string Text074;

        public static readonly string Text075;

        public static readonly string Text076;

        public static readonly string Text077;

        public static readonly string Text078;

        public static readonly string Text079;

        public static readonly string Text080;

        public static readonly string Text081;

        public static readonly string Text082;

        public static readonly string Text083;

        public static readonly string Text084;

        public static readonly string Text085;

        public static readonly string Text086;

        public static readonly string Text087;

        public static readonly string Text088;

        public static readonly string Text089;

        public static readonly string Text090;

        public static readonly string Text091;

        /// <summary>
        /// Last of the table's fields. A field added after it needs a matching assignment at the
        /// end of the static constructor, or it stays null for the life of the process because no
        /// other code can write a readonly static.
        /// </summary>
        public static readonly string Text092;

        /// <summary>
        /// Declaring an explicit static constructor, rather than field initializers, stops the type
        /// from being marked beforefieldinit. Initialization therefore happens exactly at first
        /// access to the class and not at an earlier point chosen by the runtime. All ninety-two
        /// lookups happen together then, so the cost of the whole table is paid on that first
        /// access even if only one field is used.
        /// </summary>
        static StringTable2() {
            // The statements run top to bottom, and that order fixes the order of the GetString
            // calls. The keys are not ascending (150271, then 157018, 157036, then back down to
            // 156799 at Text006), so reordering lines changes the call sequence but not which
            // value each field receives.
            Text001 = ResourceStrings.GetString(150271);
            Text002 = ResourceStrings.GetString(157018);
            Text003 = ResourceStrings.GetString(157036);
            Text004 = ResourceStrings.GetString(157122);
            Text005 = ResourceStrings.GetString(157136);
            Text006 = ResourceStrings.GetString(156799);
            Text007 = ResourceStrings.GetString(156870);
            Text008 = ResourceStrings.GetString(156878);
            Text009 = ResourceStrings.GetString(157006);
            Text010 = ResourceStrings.GetString(157292);
            Text011 = ResourceStrings.GetString(157305);
            Text012 = ResourceStrings.GetString(157317);
            Text013 = ResourceStrings.GetString(157462);
            Text014 = ResourceStrings.GetString(154845);
            Text015 = ResourceStrings.GetString(154859);
            Text016 = ResourceStrings.GetString(154880);
            Text017 = ResourceStrings.GetString(155030);
            Text018 = ResourceStrings.GetString(153659);
            Text019 = ResourceStrings.GetString(153689);
            Text020 = ResourceStrings.GetString(153830);
            Text021 = ResourceStrings.GetString(153848);
            Text022 = ResourceStrings.GetString(153590);
            Text023 = ResourceStrings.GetString(151554);
            Text024 = ResourceStrings.GetString(151574);
            Text025 = ResourceStrings.GetString(151592);
            Text026 = ResourceStrings.GetString(152072);
            Text027 = ResourceStrings.GetString(152109);
            Text028 = ResourceStrings.GetString(152307);
            // Key 152325 is passed here and again for Text040 further down. Both calls go through
            // ResourceStrings independently; nothing here caches the first result for the second.
            Text029 = ResourceStrings.GetString(152325);
            Text030 = ResourceStrings.GetString(153875);
            Text031 = ResourceStrings.GetString(153908);
            Text032 = ResourceStrings.GetString(154030);
            Text033 = ResourceStrings.GetString(154059);
            Text034 = ResourceStrings.GetString(152515);
            Text035 = ResourceStrings.GetString(154667);
            Text036 = ResourceStrings.GetString(154699);
            Text037 = ResourceStrings.GetString(154824);
            Text038 = ResourceStrings.GetString(154589);
            Text039 = ResourceStrings.GetString(156742);
            // Repeats the key used for Text029 eleven lines above, so after initialization both
            // fields hold values from the same lookup argument.
            Text040 = ResourceStrings.GetString(152325);
            Text041 = ResourceStrings.GetString(156767);
            Text042 = ResourceStrings.GetString(155507);
            Text043 = ResourceStrings.GetString(155536);
            Text044 = ResourceStrings.GetString(155630);
            Text045 = ResourceStrings.GetString(153630);
            Text046 = ResourceStrings.GetString(154092);
            Text047 = ResourceStrings.GetString(154195);
            Text048 = ResourceStrings.GetString(154227);
            Text049 = ResourceStrings.GetString(154323);
            Text050 = ResourceStrings.GetString(153128);
            Text051 = ResourceStrings.GetString(153149);
            Text052 = ResourceStrings.GetString(153194);
            Text053 = ResourceStrings.GetString(153284);
            Text054 = ResourceStrings.GetString(155346);
            Text055 = ResourceStrings.GetString(155362);
            Text056 = ResourceStrings.GetString(155384);
            Text057 = ResourceStrings.GetString(155471);
            Text058 = ResourceStrings.GetString(153307);
            Text059 = ResourceStrings.GetString(153325);
            Text060 = ResourceStrings.GetString(153500);
            Text061 = ResourceStrings.GetString(153544);
            Text062 = ResourceStrings.GetString(152820);
            Text063 = ResourceStrings.GetString(152985);
            Text064 = ResourceStrings.GetString(153039);
            Text065 = ResourceStrings.GetString(153080);
            Text066 = ResourceStrings.GetString(151682);
            Text067 = ResourceStrings.GetString(151723);
            Text068 = ResourceStrings.GetString(151739);
            Text069 = ResourceStrings.GetString(151885);
            Text070 = ResourceStrings.GetString(154366);
            Text071 = ResourceStrings.GetString(154400);
            Text072 = ResourceStrings.GetString(154539);
            Text073 = ResourceStrings.GetString(154573);
            Text074 = ResourceStrings.GetString(155067);
            Text075 = ResourceStrings.GetString(155177);
            Text076 = ResourceStrings.GetString(155214);
            Text077 = ResourceStrings.GetString(155245);
            // From here the keys drop back into the 150xxx range (150413, 150466, then 152783,
            // 150511). They are scattered rather than sequential, so a missing or mistyped key
            // can't be spotted by checking for gaps.
            Text078 = ResourceStrings.GetString(150413);
            Text079 = ResourceStrings.GetString(150466);
            Text080 = ResourceStrings.GetString(152783);
            Text081 = ResourceStrings.GetString(150511);
            Text082 = ResourceStrings.GetString(151919);
            Text083 = ResourceStrings.GetString(151940);
            Text084 = ResourceStrings.GetString(151967);
            Text085 = ResourceStrings.GetString(152036);
            Text086 = ResourceStrings.GetString(152409);
            Text087 = ResourceStrings.GetString(152438);
            Text088 = ResourceStrings.GetString(152456);
            Text089 = ResourceStrings.GetString(152488);
            Text090 = ResourceStrings.GetString(157471);
            Text091 = ResourceStrings.GetString(157559);
            // Last assignment, with the highest key in the table (157588). Once this line
            // completes the type initializer has finished and every one of the ninety-two fields
            // holds its GetString result.
            Text092 = ResourceStrings.GetString(157588);
        }
    }
}
