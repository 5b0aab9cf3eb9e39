/*
 * Field-only description of a guild: identity, texts, open flag, language, icon, creation time and
 * size.
 */
namespace EvtaTix.TransactionServer
{
    public class GuildData
    {
        public string ID;
        public string Name;
        public string Description;
        public string MOTD;
        public bool   IsOpen;
        public string LanguageCode;
        public string Icon;
        public long   CreationTimeMillis;
        public int    Size;
    }
}
