namespace ComponentAnalysisEditor {
    /// <summary>
    /// Writer of data files; nothing calls one yet, so it declares no members.
    /// </summary>
    public interface IDataWriter {
    }
}
