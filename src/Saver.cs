/// <summary>
/// Saves an object as a named part of an archive file and populates an existing object from such a
/// part, via Serializer and StreamFileIO; a missing file or part gives a null stream, which
/// Deserialise rejects with an exception.
/// </summary>
class Saver
{
    private readonly Serializer _serializer;
    private readonly StreamFileIO _streamFileIO;

    public Saver(Serializer serializer, StreamFileIO streamFileIO)
    {
        _serializer = serializer;
        _streamFileIO = streamFileIO;
    }

    public void Save(object value, string name, string partName)
    {
        var fileStream = _streamFileIO.WriteToFile(name, partName);

        _serializer.Serialise(value, fileStream);
    }

    public void Load(object value, string name, string partName) {

        var fileStream = _streamFileIO.LoadFromFile(name, partName);

        _serializer.Deserialise(value, fileStream);
    }

    public void Delete(string name) {
        _streamFileIO.DeleteFile(name);
    }
}
