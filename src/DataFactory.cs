/*
 * Maps file extensions to reader and writer objects and forwards load and save calls to whichever
 * object is registered for a path's extension. Implementations are added once through the Register
 * methods. ReadSample, ReadArea and WriteArea then take the extension of the given path with
 * Path.GetExtension and look it up in the matching dictionary. A missing registration gives null
 * or false instead of an exception. One shared factory is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentAnalysisEditor {
    /// <summary>
    /// Registry that picks a reader or writer by file extension, as returned by Path.GetExtension
    /// including the dot, for example ".xlsx". Data keys are compared case-sensitively, so ".TXT"
    /// needs its own registration; area keys ignore case, so ".XLSX" finds the ".xlsx" registration.
    /// </summary>
    public class DataFactory {
        private Dictionary<string, IDataReader> dataReaderMap = new Dictionary<string, IDataReader>();
        private Dictionary<string, IDataWriter> dataWriterMap = new Dictionary<string, IDataWriter>();
        private Dictionary<string, IAreaReader> areaReaderMap = new Dictionary<string, IAreaReader>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, IAreaWriter> areaWriterMap = new Dictionary<string, IAreaWriter>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Created on the first read of Instance and reused afterwards; nothing in the class clears
        /// it, so registrations stay for the rest of the run.
        /// </summary>
        private static DataFactory instance;
        public static DataFactory Instance {
            get {
                if (instance == null) {
                    instance = new DataFactory();
                }
                return instance;
            }
        }
        /// <summary>
        /// First registration wins: a second call with the same key returns false and keeps the
        /// earlier reader, so Add never sees a duplicate key and never throws for one.
        /// </summary>
        public bool RegisterDataReader(string extension, IDataReader reader) {
            if (dataReaderMap.ContainsKey(extension)) {
                return false;
            }
            dataReaderMap.Add(extension, reader);
            return true;
        }
        public bool RegisterDataWriter(string extension, IDataWriter writer) {
            if (dataWriterMap.ContainsKey(extension)) {
                return false;
            }
            dataWriterMap.Add(extension, writer);
            return true;
        }
        public bool RegisterAreaReader(string extension, IAreaReader reader) {
            if (areaReaderMap.ContainsKey(extension)) {
                return false;
            }
            areaReaderMap.Add(extension, reader);
            return true;
        }
        /// <summary>
        /// The area maps ignore case, so once ".xlsx" is registered, a call with ".XLSX" also
        /// returns false.
        /// </summary>
        public bool RegisterAreaWriter(string extension, IAreaWriter writer) {
            if (areaWriterMap.ContainsKey(extension)) {
                return false;
            }
            areaWriterMap.Add(extension, writer);
            return true;
        }
        public Sample ReadSample(string filePath) {
            // For a path ending in "run1.lcd" this gives ".lcd". A null result means either no
            // reader was registered or the reader itself returned null.
            var extension = Path.GetExtension(filePath);
            if (dataReaderMap.TryGetValue(extension, out var reader)) {
                return reader.ReadSample(filePath);
            }
            return null;
        }
        /// <summary>
        /// The list is passed by ref, so the caller sees whatever list the area reader leaves in
        /// the variable.
        /// </summary>
        public bool ReadArea(ref List<Sample> samples, string filePath) {
            var extension = Path.GetExtension(filePath);
            if (areaReaderMap.TryGetValue(extension, out var reader)) {
                return reader.ReadArea(ref samples, filePath);
            }

            return false;
        }
        /// <summary>
        /// Returns false when no writer matches the extension; otherwise returns the writer's own
        /// result.
        /// </summary>
        public bool WriteArea(List<Sample> samples, string filePath) {
            var extension = Path.GetExtension(filePath);
            if (areaWriterMap.TryGetValue(extension, out var writer)) {
                return writer.WriteArea(samples, filePath);
            }

            return false;
        }
    }
}
