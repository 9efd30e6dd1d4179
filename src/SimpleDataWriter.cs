/*
 * Declares SimpleDataWriter as an IDataWriter with an empty class body.
 */
namespace ComponentAnalysisEditor {
    class SimpleDataWriter : IDataWriter {
    }
}
