/*
 * Keeps one shared list of samples, created on first access to Instance.
 */
using System.Collections.Generic;

namespace ComponentAnalysisEditor
{
    class DataManager
    {
        static DataManager instance;
        public static DataManager Instance => instance ?? (instance = new DataManager());
        public List<Sample> Samples { get; private set; }
        public void AddSample(Sample sample) => Samples.Add(sample);
        public void RemoveSample(Sample sample) => Samples.Remove(sample);
        /// <summary>
        /// RemoveAt throws for an index outside the list.
        /// </summary>
        public void RemoveSample(int index) => Samples.RemoveAt(index);
        public void RemoveAllSamples() => Samples.Clear();
        private DataManager()
        {
            Samples = new List<Sample>();
        }
    }
}
