using System.IO;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Saves objects to and loads them from files through a formatter, and text files as they are.
    /// </summary>
    public static class FileSaver
    {
        public static void Save<T>(T graph, string path, IGenericFormatter formatter)
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                formatter.Serialize(stream, graph);
            }
        }

        public static T Load<T>(string path, IGenericFormatter formatter)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return formatter.Deserialize<T>(stream);
            }
        }

        public static void SaveString(string text, string path)
        {
            File.WriteAllText(path, text);
        }

        public static string LoadString(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
