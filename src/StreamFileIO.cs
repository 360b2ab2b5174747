using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

public class StreamFileIO
{
    private string _path;

    public StreamFileIO(string path)
    {
        _path = path;
    }

    public void DeleteFile(string name) {
        var path = GetSavePath(name);

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public Stream WriteToFile(string name)
    {
        var path = GetSavePath(name);

        return new FileStream(path, FileMode.Create);
    }

    public Stream LoadFromFile(string name)
    {
        var path = GetPath(name);

        if (!File.Exists(path))
        {
            return null;
        }

        return new FileStream(path, FileMode.Open);
    }

    public Stream LoadLastFromFile(string name)
    {
        return LoadFromFile(name, GetLastWriteEntry);
    }

    public Stream LoadFromFile(string name, string partName)
    {
        return LoadFromFile(name, a => GetLastWriteEntry(a, partName));
    }

    public Stream WriteToFile(string name, string partName)
    {
        var path = GetSavePath(name);

        return GetZipPartStream(a => GetOrCreateEntry(a, partName), path, FileMode.OpenOrCreate, ZipArchiveMode.Update);
    }

    private Stream LoadFromFile(string name, Func<ZipArchive, ZipArchiveEntry> getPart)
    {
        var path = GetPath(name);

        if (!File.Exists(path))
        {
            return null;
        }

        return GetZipPartStream(getPart, path, FileMode.Open, ZipArchiveMode.Read);
    }

    private static Stream GetZipPartStream(Func<ZipArchive, ZipArchiveEntry> getPart, string path, FileMode fileMode, ZipArchiveMode zipMode)
    {
        ZipArchive archive = new ZipArchive(new FileStream(path, fileMode), zipMode);
        var entry = getPart(archive)?.Open();
        archive.Dispose();
        return entry;
    }

    private ZipArchiveEntry GetOrCreateEntry(ZipArchive archive, string partName)
    {
        return archive.GetEntry(partName) ?? archive.CreateEntry(partName);
    }

    private ZipArchiveEntry GetLastWriteEntry(ZipArchive archive)
    {
        return archive.Entries.Aggregate((a, b) => a.LastWriteTime > b.LastWriteTime ? a : b);
    }

    private ZipArchiveEntry GetLastWriteEntry(ZipArchive archive, string name)
    {
        return archive.GetEntry(name);
    }

    private string GetSavePath(string name)
    {
        var path = GetPath(name);

        var directory = new DirectoryInfo(Path.GetDirectoryName(path));

        if (!directory.Exists)
        {
            directory.Create();
        }

        return path;
    }

    private string GetPath(string name)
    {
        if (string.IsNullOrEmpty(_path) || Path.IsPathRooted(name))
        {
            return name;
        }

        return Path.Combine(_path, name);
    }
}
