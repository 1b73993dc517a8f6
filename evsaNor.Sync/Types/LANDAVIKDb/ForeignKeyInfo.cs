namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>
    /// Reference to a parent record by id, with its name (and group) so the other side can find it
    /// when the id is unknown there.
    /// </summary>
    public class ForeignKeyInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
    }
}
