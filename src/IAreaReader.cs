using System.Collections.Generic;

namespace ComponentAnalysisEditor {
    /// <summary>
    /// Merges an integration table into the samples already loaded; returns false on failure.
    /// </summary>
    public interface IAreaReader {
        bool ReadArea(ref List<Sample> samples, string filePath);
    }
}
