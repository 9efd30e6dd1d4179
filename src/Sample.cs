/*
 * Holds a sample's name and compound list, plus a map from compound id to compound that UpdateMap
 * must build before GetCompoundData can find anything.
 */
using System.Collections.Generic;

namespace ComponentAnalysisEditor {
    public class Sample {
        public string Name { get; set; }
        public List<CompoundData> Data { get; set; }
        private Dictionary<int, CompoundData> DataMap { get; set; }
        public Sample(string name, List<CompoundData> data) {
            this.Name = name;
            this.Data = data;
        }
        public void UpdateMap() {
            DataMap = new Dictionary<int, CompoundData>();
            for (int i = 0; i < this.Data.Count; i++) {
                DataMap.Add(this.Data[i].Compound.Id, this.Data[i]);
            }
        }
        /// <summary>
        /// Returns null for an unknown id, and also when UpdateMap was never called, because the
        /// catch takes every exception, including the one from a null map.
        /// </summary>
        public CompoundData GetCompoundData(int id) {
            try {
                return DataMap[id];
            } catch {
                return null;
            }
        }
    }

    class SampleMetaData {
    }
}
