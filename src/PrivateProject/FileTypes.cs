/*
 * Holds metadata for entries in a file listing (name, path, type and attributes, plus size and
 * timestamps in the extended type) and provides list collections of these entries with two sort
 * orders. DclFileInfo builds its full name by joining path and name with a single '/', and
 * rebuilds it whenever Path is assigned. Both collections sort through comparers that either order
 * entries case-insensitively by name or put directories first and then order by name. Most members
 * catch exceptions and pass them to ExceptionHelp, so the value returned after a failure is
 * whatever default the member had set up before the failure.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>
    /// Kind of entry; only File entries report an extension, and only Directory entries are moved
    /// ahead of the others by the directories-first sort.
    /// </summary>
    public enum FileType
    {
        Unknown,
        File,
        Directory
    };
    
    /// <summary>
    /// Container object for information about a RCS file.
    /// </summary>
    public class DclFileInfo
    {
        #region protected members

        protected string _name;
        protected string _path;
        protected FileType _type;
        protected bool _exists;
        protected string _fullName;
        /// <summary>
        /// Bit flags; IsHidden tests the Hidden bit of this value.
        /// </summary>
        protected FileAttributes _attributes; // only valid if we are using a 5.2.0 controller
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of file.</param>
        /// <param name="path">Path of the file.</param>
        /// <param name="type">File type.</param>
        public DclFileInfo(string name, string path, FileType type, FileAttributes attributes)
        {
            try
            {
                _name = name;
                _path = path;
                _type = type;
                _attributes = attributes;
                // Computed once here from path and name; only the Path setter recomputes it, and
                // Name has no setter, so FullName stays consistent with both.
                _fullName = ComposeFullName(_path, _name);
            }
            catch (Exception exception)
            {
                // If GenerateException returns instead of throwing, fields assigned before the
                // failure keep their values and _fullName may remain unset.
                ExceptionHelp.GenerateException("FileTypes.cs", "DclFileInfo", exception);
            }
        }

        /// <summary>
        /// Readonly property for the full name of the file including path.
        /// </summary>
        public string FullName
        {
            get
            {
                return _fullName;
            }
        }

        /// <summary>
        /// Readonly property for file extension if set.
        /// </summary>
        public string Extension
        {
            get
            {
                // Stays empty if an exception is caught below, so a failed lookup reads as "no
                // extension".
                string result = String.Empty;
                try
                {
                    // Directories and Unknown entries never have an extension, even if their name
                    // contains a dot.
                    if (_type != FileType.File)
                        return string.Empty;    // nothing to do

                    // lets see if there is a '.' after the name of the file.
                    int pos = _name.IndexOf('.');
                    // IndexOf finds the first dot, so everything from that dot onward counts as
                    // the extension: "a.tar.gz" gives ".tar.gz", "x.mod" gives ".mod", and
                    // "readme" gives an empty string.
                    if (pos != -1)
                    {
                        // The result keeps the leading dot; a name that starts with a dot, such as
                        // ".cfg", yields the whole name.
                        result = _name.Substring(pos);
                    }
                    else
                    {
                        result = String.Empty;
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "Get Extension", exception);
                }
                return result;
            }
        }

        /// <summary>
        /// Read and write property for file type.
        /// </summary>
        public FileType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // Changing the type does not touch the full name, but it does change what
                // Extension returns and where the entry lands in SortDirFiles.
                _type = value;
            }
        }

        /// <summary>
        /// Read and write property for path.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                try
                {
                    _path = value;
                    // Keeps FullName in step with the new path; for example, setting Path to "dir"
                    // on an entry named "x.mod" makes FullName "dir/x.mod".
                    _fullName = ComposeFullName(_path, _name);
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "Set Path", exception);
                }
            }
        }

        /// <summary>
        /// Readonly property for file name without path.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Readonly property if the file exists.
        /// </summary>
        public bool Exists
        {
            get
            {
                return _exists;
            }
        }

        /// <summary>
        /// Readonly property for the file attributes.
        /// </summary>
        public FileAttributes Attributes
        {
            get
            {
                return _attributes;
            }
        }

        /// <summary>
        /// Yields true if the file is a hidden file.
        /// Property only works in controller 5.2.0 or later!
        /// </summary>
        public bool IsHidden
        {
            get
            {
                // Masks out every other attribute bit, so an entry that is both Hidden and
                // ReadOnly still reports true.
                return (_attributes & FileAttributes.Hidden) == FileAttributes.Hidden;                    
            }
        }
        #region private methods
        /// <summary>
        /// Joins path and name with exactly one separator unless the name itself already starts
        /// with one: "dir" + "x" gives "dir/x", and "dir/" + "x" also gives "dir/x".
        /// </summary>
        private static string ComposeFullName(string path, string name)
        {
            string fullName = string.Empty;
            try
            {
                // A null path throws here; the exception is passed to GenerateException, and if
                // that returns, the result is an empty string.
                if (path.EndsWith("/"))
                {
                    fullName = string.Format("{0}{1}", path, name);
                }
                else
                {
                    // An empty path yields "/" followed by the name, since an empty string does
                    // not end with "/".
                    fullName = string.Format("{0}/{1}", path, name);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(
                   "FileTypes.cs", "ComposeFullName", exception);
            }
            return fullName;
        }
        #endregion
    }

    /// <summary>
    /// Container object for information about a RCS file.
    /// 
    /// Used instead of DclFileInfo when we are using a 5.2.0 controller.
    /// </summary>
    public class DclFileInfoEx : DclFileInfo
    {
        /// <summary>
        /// Only the base fields are set here; Size and the three timestamps keep their defaults (0
        /// and DateTime.MinValue) until assigned through their setters.
        /// </summary>
        public DclFileInfoEx(string name, string path, FileType type, System.IO.FileAttributes attributes)
            : base(name, path, type, attributes)
        {
        }

        #region private members

        private DateTime _creationTime;
        private DateTime _lastAccessTime;
        private DateTime _lastWriteTime;
        /// <summary>
        /// Stored as given by the setter; no unit or range is enforced.
        /// </summary>
        private Int64 _size;
        #endregion

        /// <summary>
        /// Read and write property for size.
        /// </summary>
        public Int64 Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }
        /// <summary>
        /// Read and write property for creationTime.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return _creationTime;
            }
            set
            {
                _creationTime = value;
            }
        }

        /// <summary>
        /// Read and write property for lastAccessTime.
        /// </summary>
        public DateTime LastAccessTime
        {
            get
            {
                return _lastAccessTime;
            }
            set
            {
                _lastAccessTime = value;
            }
        }

        /// <summary>
        /// Read and write property for lastWriteTime.
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                return _lastWriteTime;
            }
            set
            {
                _lastWriteTime = value;
            }
        }
    }

    /// <summary>
    /// Collection class for DclFileInfo objects.
    /// </summary>
    public class DclFileInfoCollection : List<DclFileInfo>
    {
        #region private members
        /// <summary>
        /// Cached after the first successful read of SyncRoot so every caller locks on the same
        /// object.
        /// </summary>
        private Object _syncRoot;
        #endregion

        #region public methods
        public DclFileInfoCollection()
        {
        }
        public DclFileInfoCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Exposes the lock object of the underlying list so callers can synchronise access
        /// themselves; the list does not lock on anything by itself.
        /// </summary>
        public Object SyncRoot
        {
            get
            {
                try
                {
                    if (_syncRoot == null)
                    {
                        ICollection thisCollection = this as ICollection;
                        if (thisCollection != null)
                        {
                            // The generic List implements the non-generic ICollection, whose
                            // SyncRoot is reused here instead of a separate lock object.
                            _syncRoot = thisCollection.SyncRoot;
                        }
                        else
                        {
                            _syncRoot = new Object();
                        }
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHelp.TraceHandledSystemExceptions(this, "SyncRoot", exception,
                      "Failed to get collections SyncRoot object. Created own object.");
                }
                // Returns the cached object; if an exception was traced above before assignment,
                // this can still be null.
                return _syncRoot;
            }
        }
        #endregion
        /// <summary>
        /// Sorts the items alphabetically by name, ignoring case.
        /// </summary>
        public void Sort()
        {
            try
            {
                // Replaces the list's default Sort with a case-insensitive name order; any
                // comparer failure is traced and the list is left in whatever order the sort
                // reached.
                base.Sort(new SortDclFileInfoColByName());
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "Sort", exception);
            }
        }

        /// <summary>
        /// Puts directories ahead of other entries, each group ordered case-insensitively by name.
        /// </summary>
        public void SortDirFiles()
        {
            try
            {
                base.Sort(new SortDclFileInfoColDirFiles());
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "SortDirFiles", exception);
            }
        }
    }
    /// <summary>
    /// Collection class for DclFileInfoEx objects.
    /// </summary>
    public class DclFileInfoExCollection : System.Collections.Generic.List<DclFileInfoEx>
    {
        #region private members
        /// <summary>
        /// Plays the same role as the lock cache in DclFileInfoCollection, for the extended entry
        /// type.
        /// </summary>
        Object _syncRoot;
        #endregion

        #region public methods
        public DclFileInfoExCollection()
        {
        }
        public DclFileInfoExCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Obtained lazily and cached exactly as in DclFileInfoCollection.
        /// </summary>
        public Object SyncRoot
        {
            get
            {
                try
                {
                    if (_syncRoot == null)
                    {
                        ICollection thisCollection = this as ICollection;
                        if (thisCollection != null)
                        {
                            _syncRoot = thisCollection.SyncRoot;
                        }
                        else
                        {
                            _syncRoot = new Object();
                        }
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHelp.TraceHandledSystemExceptions(this, "SyncRoot", exception,
                      "Failed to get collections SyncRoot object. Created own object.");
                }
                return _syncRoot;
            }
        }
        #endregion
        /// <summary>
        /// Sorts the items alphabetically by name, ignoring case.
        /// </summary>
        public void Sort()
        {
            try
            {
                // The same comparer works here because it also implements
                // IComparer<DclFileInfoEx>.
                base.Sort(new SortDclFileInfoColByName());
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "Sort", exception);
            }
        }
        /// <summary>
        /// Applies the same directories-first order as DclFileInfoCollection.SortDirFiles to the
        /// extended entries.
        /// </summary>
        public void SortDirFiles()
        {
            try
            {
                base.Sort(new SortDclFileInfoColDirFiles());
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "SortDirFiles", exception);
            }
        }
    }

    /// <summary>
    /// Comparer class for DclFileInfo objects.
    /// Sorts Directories before Files.
    /// </summary>
    class SortDclFileInfoColDirFiles : IComparer, IComparer<DclFileInfo>, IComparer<DclFileInfoEx>
    {
        #region Interface methods for IComparer
        /// <summary>
        /// Non-generic entry point, used by APIs that take a plain IComparer; both arguments must
        /// be DclFileInfo or a derived type.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            try
            {
                DclFileInfo dclFileInfoX = x as DclFileInfo;
                DclFileInfo dclFileInfoY = y as DclFileInfo;
                if ((dclFileInfoX != null) && (dclFileInfoY != null))
                {
                    return (_compareDirectoryAndName(dclFileInfoX, dclFileInfoY));
                }
                else
                {    // illegal arglist sent in.
                    // A null or foreign argument ends up in the catch block below and is treated
                    // as equal (0) rather than reaching the caller.
                    throw new ArgumentException("At least one of the parameters are not of type DclFileInfo! ");
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "IComparer.Compare", exception);
            }
            // Reached only after a caught exception, so a failed comparison is reported as
            // "equal".
            return 0; // default
        }
        #endregion

        #region Interface methods for IComparer<DclFileInfo>
        /// <summary>
        /// Generic entry point used by List&lt;DclFileInfo&gt;.Sort; null entries make the shared
        /// helper fail and compare as 0.
        /// </summary>
        int IComparer<DclFileInfo>.Compare(DclFileInfo x, DclFileInfo y)
        {
            try
            {
                return (_compareDirectoryAndName(x, y));
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "IComparer<DclFileInfo>.Compare", exception);
            }
            return 0; // default
        }
        #endregion

        #region Interface methods for IComparer<DclFileInfoEx>
        /// <summary>
        /// Lets the same comparer sort DclFileInfoExCollection; the extended entry is passed on as
        /// its base type.
        /// </summary>
        int IComparer<DclFileInfoEx>.Compare(DclFileInfoEx x, DclFileInfoEx y)
        {
            try
            {
                return (_compareDirectoryAndName(x, y));
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "IComparer<DclFileInfoEx>.Compare", exception);
            }
            return 0; // default
        }
        #endregion

        #region private methods
        /// <summary>
        /// Three-way result shared by all three Compare entry points: negative puts x first,
        /// positive puts y first.
        /// </summary>
        private int _compareDirectoryAndName(DclFileInfo x, DclFileInfo y)
        {
            try
            {
                // Entries of the same kind, for example two directories, fall through to the name
                // comparison.
                if (x.Type == y.Type)
                {
                    // CaseInsensitiveComparer uses the current culture, so "Readme" and "readme"
                    // compare as 0 and "apple" sorts before "Banana".
                    return (new CaseInsensitiveComparer().Compare(x.Name, y.Name));
                }
                else
                {
                    // When the kinds differ, x sorts first only if it is the directory; a File
                    // compared with a Directory returns 1, and the reverse returns -1.
                    if (x.Type == FileType.Directory)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(
                   this, "_compareDirectoryAndName", exception);
            }
            // Returned only if an exception was caught and GenerateException did not throw.
            return 0;
        }
        #endregion
    }
    /// <summary>
    /// Comparer class for DclFileInfo and DclFileInfoEx objects.
    /// Sorts by name.
    /// </summary>
    class SortDclFileInfoColByName : IComparer,
       IComparer<DclFileInfo>,
       IComparer<DclFileInfoEx>
    {
        #region Interface methods for IComparer
        /// <summary>
        /// Orders by name only and ignores Type, so directories and files are interleaved
        /// alphabetically.
        /// </summary>
        int IComparer.Compare(Object x, Object y)
        {
            try
            {
                DclFileInfo dclFileInfoX = x as DclFileInfo;
                DclFileInfo dclFileInfoY = y as DclFileInfo;
                if ((dclFileInfoX != null) && (dclFileInfoY != null))
                {
                    // Comparing names case-insensitively means entries that differ only in letter
                    // case count as equal, and List.Sort may leave them in either order.
                    return (new CaseInsensitiveComparer().Compare(dclFileInfoX.Name, dclFileInfoY.Name));
                }
                else
                {    // illegal arglist sent in.
                    // Like the directories-first comparer, a bad argument is caught below and the
                    // pair compares as 0.
                    throw new ArgumentException("At least one of the parameters are not of type DclFileInfo! ");
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "IComparer.Compare", exception);
            }
            return 0; // default
        }
        #endregion

        #region Interface methods for IComparer<DclFileInfo>
        /// <summary>
        /// Typed entry point used by DclFileInfoCollection.Sort; a null entry throws inside and is
        /// traced, then counted as equal.
        /// </summary>
        int IComparer<DclFileInfo>.Compare(DclFileInfo x, DclFileInfo y)
        {
            try
            {
                return (new CaseInsensitiveComparer().Compare(x.Name, y.Name));
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "IComparer<DclFileInfo>.Compare", exception);
            }
            return 0; // default
        }
        #endregion

        #region Interface methods for IComparer<DclFileInfoEx>
        /// <summary>
        /// Typed entry point used by DclFileInfoExCollection.Sort, with the same name rule and the
        /// same failure handling.
        /// </summary>
        int IComparer<DclFileInfoEx>.Compare(DclFileInfoEx x, DclFileInfoEx y)
        {
            try
            {
                return (new CaseInsensitiveComparer().Compare(x.Name, y.Name));
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "IComparer<DclFileInfoEx>.Compare", exception);
            }
            return 0; // default
        }
        #endregion
    }
}
