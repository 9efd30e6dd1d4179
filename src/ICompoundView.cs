using System.Collections.Generic;

namespace ComponentAnalysisEditor {
    /// <summary>
    /// The compound list as UIManager fills it.
    /// </summary>
    interface ICompoundView {
        void ClearCompoundList();
        void AddRangeCompoundToList(Compound[] compounds);
        void UpdateCompoundListParam(List<CompoundData> data);
    }
}
