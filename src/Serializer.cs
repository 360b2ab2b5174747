/*
 * Writes objects to a stream as indented JSON and fills existing objects from such a stream,
 * disposing the stream afterwards in both directions.
 */
using Newtonsoft.Json;
using System.IO;

public class Serializer
{
    /// <summary>
    /// Auto adds a type name only where the runtime type differs from the declared type, so such
    /// values load back as that type.
    /// </summary>
    private static readonly JsonSerializerSettings _loadSetting = new JsonSerializerSettings { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.Auto };
    private static readonly JsonSerializerSettings _saveSetting = new JsonSerializerSettings { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.Auto };

    public void Deserialise(object target, Stream stream)
    {
        if (stream == null) {
            throw new System.NullReferenceException();
        }
        using (StreamReader file = new StreamReader(stream))
        {
            JsonSerializer serializer = JsonSerializer.Create(_loadSetting);
            // Populate copies JSON values onto the existing target rather than building a new
            // object.
            serializer.Populate(file, target);
        }
        stream.Dispose();
    }

    public void Serialise(object value, Stream stream)
	{
        if (stream == null) {
            throw new System.NullReferenceException();
        }
        using (StreamWriter writer = new StreamWriter(stream))
        {
            JsonSerializer.Create(_saveSetting).Serialize(writer, value);
        }
        stream.Dispose();
    }
}
