using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ObdaZa.Core;

/// <summary>Очистка папки: содержимое уходит, сама папка остаётся.</summary>
public static class FolderCleaner
{
    /// <summary>What a clearing did: Kind "missing" (no such folder) or "cleared", and how many items went.</summary>
    public sealed record Result(string Kind, string Path, int Removed);

    /// <summary>The full path with links resolved and no trailing separator; the text as given when it is no path.</summary>
    public static string Real(string path)
    {
        try
        {
            var full = System.IO.Path.GetFullPath(path);
            var real = Directory.Exists(full) ? new DirectoryInfo(full).ResolveLinkTarget(true)?.FullName
                : File.Exists(full) ? new FileInfo(full).ResolveLinkTarget(true)?.FullName : null;
            full = real ?? full;
            return full.Length > (System.IO.Path.GetPathRoot(full)?.Length ?? 0) ? full.TrimEnd('\\', '/') : full;
        }
        catch { return path; }
    }

    private static bool Within(string path, string folder) =>
        string.Equals(path, folder, StringComparison.OrdinalIgnoreCase)
        || path.StartsWith(folder.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);

    /// <summary>Why the folder may not be cleared, or "" when it may: no path, a drive or file-system root,
    /// the product's root, a folder that holds this program or holds one of the working folders.</summary>
    public static string Refusal(string path, IEnumerable<string> working)
    {
        if (string.IsNullOrWhiteSpace(path)) return Lang.T("путь не задан: очищать нечего");
        var real = Real(Paths.Full(path));
        if (string.Equals(real, System.IO.Path.GetPathRoot(real), StringComparison.OrdinalIgnoreCase) || real is "/" or "")
            return Lang.F("корень диска не очищается: {0}", real);
        if (string.Equals(real, Real(Paths.Root), StringComparison.OrdinalIgnoreCase))
            return Lang.F("корень программы не очищается: {0}", real);
        if (Within(Real(Paths.App), real))
            return Lang.F("в этой папке лежит само окно: {0}", real);
        if (working.Select(folder => Real(Paths.Full(folder))).FirstOrDefault(folder => !string.Equals(folder, real, StringComparison.OrdinalIgnoreCase) && Within(folder, real)) is { } inside)
            return Lang.F("в этой папке лежит рабочая папка программы ({0}): {1}", inside, real);
        return "";
    }

    /// <summary>Removes what is inside the folder; to the Recycle Bin where the drive has one (Windows asks,
    /// and a cancel gives OperationCanceledException), else for good. A refused path throws InvalidOperationException.</summary>
    public static Result Clear(string path, IEnumerable<string> working, IntPtr window)
    {
        var refusal = Refusal(path, working);
        if (refusal.Length > 0) throw new InvalidOperationException(refusal);
        var folder = new DirectoryInfo(Real(Paths.Full(path)));
        if (!folder.Exists) return new Result("missing", folder.FullName, 0);
        var items = folder.GetFileSystemInfos();
        if (HasBin(folder.FullName)) Recycle(items.Select(item => item.FullName), window);
        else
            foreach (var item in items)
            {
                if (item is DirectoryInfo directory && item.LinkTarget is null) directory.Delete(true);
                else item.Delete();
            }
        return new Result("cleared", folder.FullName, items.Length);
    }

    /// <summary>Only a fixed Windows drive has a Recycle Bin; removable, network and other systems' drives don't.</summary>
    public static bool HasBin(string path)
    {
        if (!OperatingSystem.IsWindows()) return false;
        try { return new DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(path))!).DriveType == DriveType.Fixed; }
        catch { return false; }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct FileOperation
    {
        public IntPtr Window;
        public uint Func;
        public string From;
        public string? To;
        public ushort Flags;
        public int Aborted;
        public IntPtr NameMappings;
        public string? ProgressTitle;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SHFileOperation(ref FileOperation operation);

    private static void Recycle(IEnumerable<string> paths, IntPtr window)
    {
        const uint Delete = 3;
        // Without a second question for the Bin, but with Windows' own question for what it can't hold.
        const ushort AllowUndo = 0x40, NoConfirmation = 0x10, WantNukeWarning = 0x4000;
        var list = string.Concat(paths.Select(path => path + '\0')) + '\0';
        if (list.Length <= 1) return;
        var operation = new FileOperation { Window = window, Func = Delete, From = list, Flags = AllowUndo | NoConfirmation | WantNukeWarning };
        var code = SHFileOperation(ref operation);
        if (operation.Aborted != 0) throw new OperationCanceledException();
        if (code != 0) throw new IOException(Lang.F("Корзина не приняла удаляемое (код {0})", code));
    }
}
