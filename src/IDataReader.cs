namespace ComponentAnalysisEditor {
    /// <summary>
    /// Reads one data file into a Sample; returns null when the file cannot be read.
    /// </summary>
    public interface IDataReader {
        Sample ReadSample(string filePath);
    }
}
