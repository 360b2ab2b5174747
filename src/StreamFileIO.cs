/*
 * Resolves names against a base folder and opens streams either for whole files or for single
 * named entries inside a zip archive. Part streams are wrapped so that disposing them also closes
 * the archive and its file, which is when update-mode changes are written. Readers return null
 * when the file or entry is missing.
 */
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

    /// <summary>
    /// Create truncates an existing file, so the whole old content is replaced.
    /// </summary>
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

    /// <summary>
    /// Picks the entry with the latest LastWriteTime; on a tie the later entry in the archive wins,
    /// because the comparison is strict.
    /// </summary>
    public Stream LoadLastFromFile(string name)
    {
        return LoadFromFile(name, GetLastWriteEntry);
    }

    /// <summary>
    /// Returns null when the file or the named entry does not exist.
    /// </summary>
    public Stream LoadFromFile(string name, string partName)
    {
        return LoadFromFile(name, a => GetLastWriteEntry(a, partName));
    }

    public Stream WriteToFile(string name, string partName)
    {
        var path = GetSavePath(name);

        // OpenOrCreate with update mode lets the first write start a new archive, while later
        // writes keep the other parts.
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
        // The archive takes the file stream and closes it when the archive itself is disposed.
        ZipArchive archive = new ZipArchive(new FileStream(path, fileMode), zipMode);
        var entry = getPart(archive)?.Open();
        // With no entry there is no wrapper to own the archive, so it is disposed here to release
        // the file.
        if (entry == null)
        {
            archive.Dispose();
            return null;
        }
        return new ZipPartStream(entry, archive);
    }

    private ZipArchiveEntry GetOrCreateEntry(ZipArchive archive, string partName)
    {
        // A part written again is replaced whole, so a shorter write leaves none of the old bytes.
        archive.GetEntry(partName)?.Delete();
        return archive.CreateEntry(partName);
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

        // Missing folders along the path are created, so a first save into a new folder works.
        var directory = new DirectoryInfo(Path.GetDirectoryName(path));

        if (!directory.Exists)
        {
            directory.Create();
        }

        return path;
    }

    private string GetPath(string name)
    {
        // With an empty base or a rooted name, the name is used as given; otherwise base "saves"
        // and name "p1" give saves/p1 with the platform separator.
        if (string.IsNullOrEmpty(_path) || Path.IsPathRooted(name))
        {
            return name;
        }

        return Path.Combine(_path, name);
    }

    /// <summary>
    /// The stream of one part; the archive reads the part from its file, and writes it there, until
    /// it is disposed, so it is disposed with this stream.
    /// </summary>
    private sealed class ZipPartStream : Stream
    {
        private readonly Stream _part;
        private readonly ZipArchive _archive;

        public ZipPartStream(Stream part, ZipArchive archive)
        {
            _part = part;
            _archive = archive;
        }

        public override bool CanRead => _part.CanRead;
        public override bool CanSeek => _part.CanSeek;
        public override bool CanWrite => _part.CanWrite;
        public override long Length => _part.Length;
        public override long Position { get => _part.Position; set => _part.Position = value; }
        public override void Flush() => _part.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _part.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _part.Seek(offset, origin);
        public override void SetLength(long value) => _part.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _part.Write(buffer, offset, count);

        /// <summary>
        /// Closes the part before its archive, so the archive is disposed with no entry stream
        /// still open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _part.Dispose();
                _archive.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
