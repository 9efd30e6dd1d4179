namespace ComponentAnalysisEditor {
    /// <summary>
    /// The sample list as UIManager fills it.
    /// </summary>
    interface ISampleView {
        void AddSampleToList(Sample sample);
        void ClearSampleList();
    }
}
