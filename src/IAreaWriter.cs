using System.Collections.Generic;

namespace ComponentAnalysisEditor {
    /// <summary>
    /// Writes the integration table of the given samples to a file; returns false on failure.
    /// </summary>
    public interface IAreaWriter {
        bool WriteArea(List<Sample> samples, string filePath);
    }
}
