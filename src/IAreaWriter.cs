using System.Collections.Generic;

namespace ComponentAnalysisEditor {
    /// <summary>
    /// Writes the integration table of the given samples to a file.
    /// </summary>
    public interface IAreaWriter {
        void WriteArea(List<Sample> samples, string filePath);
    }
}
