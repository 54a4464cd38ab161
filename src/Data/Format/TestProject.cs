using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace CyvaRex.Data.Format
{
    [Serializable]
    public class TestProject
    {

        public List<string> TestSystems;
        /// <summary>
        /// The project is written with BinaryFormatter, so every DataFile stored here must be of a
        /// [Serializable] type or Serialize throws.
        /// </summary>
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
            // An existing LastDiskPath is kept; diskPath is used only when it is empty or its
            // directory no longer exists. FileName is set only while it is empty.
            if (this.LastDiskPath == null || this.LastDiskPath.Length == 0 || !Directory.Exists(this.LastDiskPath))
            {
                this.LastDiskPath = diskPath;
            }

            if (this.FileName == null || this.FileName.Length == 0)
            {
                this.FileName = fileName;
            }
        }
        public void Serialize(string fileName = null)
        {
            if (fileName == null)
            {
                // Path.Combine throws if either part is null, so both fields must already be set.
                fileName = Path.Combine(this.LastDiskPath, this.FileName);
            }

            // The stored location changes before writing, even if the write then fails.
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

        public static TestProject Deserialize(string fileName)
        {
            // FileMode.Open without an access argument asks for read-write access, so a read-only
            // file cannot be opened. The path fields are then replaced by the location the file
            // was actually read from.
            var stream = new FileStream(fileName, FileMode.Open);
            try
            {
                var formatter = new BinaryFormatter();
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
    /// Sample images of a project's marks, saved with the project.
    /// </summary>
    [Serializable]
    public class MarkSampleImage
    {
    }
}
