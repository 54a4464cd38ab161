/*
 * Keeps a project's samples in a two-level dictionary of DataFile objects keyed by strings, and
 * saves or restores the whole object with BinaryFormatter. Serialize and Deserialize both split
 * the path they use into LastDiskPath and FileName, so a later Serialize with no argument writes
 * back to the same place. Deserialize gives the formatter a ProjectTypesBinder, which resolves
 * each type named in the file and refuses any outside the allowed set before an object of it is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace CyvaRex.Data.Format
{
    [Serializable]
    public class TestProject
    {

        /// <summary>
        /// The constructor does not create this list, so it stays null until assigned.
        /// </summary>
        public List<string> TestSystems;
        public Dictionary<string, Dictionary<string, DataFile>> Samples;
        public MarkSampleImage MarkSampleImages;
        public String FileName;
        public String LastDiskPath;

        public float Version = 1.0f;
        public TestProject()
        {
            this.Samples = new Dictionary<string, Dictionary<string, DataFile>>();
            this.MarkSampleImages = new MarkSampleImage();
        }

        /// <summary>
        /// Use this method to check and update the internal pointer to the project file
        /// </summary>
        public void TryPath(string diskPath, string fileName)
        {
            // The stored directory is replaced only when empty or no longer on disk, and FileName
            // only when empty, so values from a loaded project win over the defaults passed in.
            if (this.LastDiskPath == null || this.LastDiskPath.Length == 0 || !Directory.Exists(this.LastDiskPath))
            {
                this.LastDiskPath = diskPath;
            }

            if (this.FileName == null || this.FileName.Length == 0)
            {
                this.FileName = fileName;
            }
        }
        /// <summary>
        /// With no argument, the target is LastDiskPath combined with FileName, so TryPath or an
        /// earlier save or load must have set both; FileMode.Create replaces an existing file, and
        /// any failure is logged and rethrown.
        /// </summary>
        public void Serialize(string fileName = null)
        {
            if (fileName == null)
            {
                fileName = Path.Combine(this.LastDiskPath, this.FileName);
            }

            // The path is stored before writing, so LastDiskPath and FileName point to the new
            // place even if the write then fails.
            this.LastDiskPath = Path.GetDirectoryName(fileName);
            this.FileName = Path.GetFileName(fileName);

            try
            {
                IFormatter serializer = new BinaryFormatter();
                using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    serializer.Serialize(stream, this);
                }
            }
            catch (Exception)
            {
                MachineLog.Log.AddError(Errors.Communication, "Could not write file to disk: " + fileName);

                throw;
            }
            
        }

        /// <summary>
        /// The stream is closed in finally on both paths; a type the binder refuses comes out as an
        /// exception that is logged and rethrown.
        /// </summary>
        public static TestProject Deserialize(string fileName)
        {
            var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            try
            {
                var formatter = new BinaryFormatter { Binder = new ProjectTypesBinder() };
                var proj = (TestProject)(formatter.Deserialize(stream));
                proj.LastDiskPath = Path.GetDirectoryName(fileName);
                proj.FileName = Path.GetFileName(fileName);
                return proj;
            }
            catch (Exception)
            {
                MachineLog.Log.AddError(Errors.Communication, "Could not read file from disk: " + fileName);

                throw;
            }
            finally
            {
                stream.Close();
            }
           
        }
    }

    /// <summary>
    /// Binds only the types that a project holds: the library's own, primitives and strings,
    /// bitmaps, and the lists, dictionaries and their comparers made of these. Any other type
    /// named in a project file throws, so that no object of it is made.
    /// </summary>
    sealed class ProjectTypesBinder : SerializationBinder
    {
        /// <summary>
        /// Generic definitions that are allowed once their type arguments pass; KeyValuePair is
        /// listed because a serialized dictionary stores its entries as pairs.
        /// </summary>
        static readonly Type[] Collections = { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it cannot resolve, and that is refused like a
            // type that is not allowed.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !Allowed(type))
                throw new SerializationException("A project file may not hold the type " + typeName + ".");
            return type;
        }

        /// <summary>
        /// Element and argument types are checked first, e.g. Dictionary&lt;string,
        /// List&lt;string&gt;&gt; passes because string passes and both generic definitions are in
        /// Collections. The last clause admits core-library comparers derived from
        /// EqualityComparer&lt;T&gt;, which a dictionary serializes along with its entries.
        /// </summary>
        static bool Allowed(Type type)
        {
            if (type.IsArray)
                return Allowed(type.GetElementType());
            if (type.IsGenericType && !type.GetGenericArguments().All(Allowed))
                return false;

            return type.Assembly == typeof(TestProject).Assembly || type.IsPrimitive || type == typeof(string)
                || type == typeof(Bitmap) || (type.IsGenericType && Collections.Contains(type.GetGenericTypeDefinition()))
                || (type.Assembly == typeof(object).Assembly && type.BaseType != null && type.BaseType.IsGenericType
                    && type.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>));
        }
    }

    /// <summary>
    /// Sample images of a project's marks, saved with the project.
    /// </summary>
    [Serializable]
    public class MarkSampleImage
    {
    }
}
