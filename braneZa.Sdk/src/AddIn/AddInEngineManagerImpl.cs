/*
 * Manages add-ins held as repository objects. It lists and looks up add-ins in the local database
 * by the AddIn type name. It imports a zip package by unpacking it into a fresh temporary
 * subfolder and building an AddIn from its single DLL. It copies add-in or template objects from a
 * remote repository by saving each object returned. A single shared instance is exposed through
 * Instance, unpacked packages stay on disk until ClearAddInTempFolder removes the whole folder,
 * and callers save the returned AddIn themselves.
 */
using System;
using System.Text;
using System.Resources;
using System.IO;
using System.Windows.Forms;

using TorriRa.Repository;
using RDL = TorriRa.RDL;
using BL = TorriRa.BusinessLayer;
using Utils = TorriRa.Utils;
using Zip = TorriRa.Utils.Zip;
using TorriRa.Logging;
using NDSRepository = TorriRa.BusinessLayer.Repository;
using AddInDev = TorriRa.BusinessLayer.AddIn.Development;
using TorriRa.BusinessLayer.Repository;
using TorriRa.AddIns;

namespace TorriRa.AddIn
{    
    internal sealed class AddInEngineManagerImpl : BL.AddIn.IAddInEngineManager
    {        
        /// <summary>
        /// Holds the shared instance; the runtime runs the nested type's initializer once and
        /// thread-safely, so every Instance read returns the same object.
        /// </summary>
        private class Nested
        {            
            internal static readonly AddInEngineManagerImpl instance = new AddInEngineManagerImpl();
        }

        internal AddInEngineManagerImpl()
        {
        }

        internal static AddInEngineManagerImpl Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Root for unpacked packages; the folder name is appended to the repository location with
        /// no separator added, and each import makes its own GUID-named subfolder below it.
        /// </summary>
        private static readonly string _TempDir = Repository.Repository.RepositoryFileLocation + @"AddInTemp\";

        private static ILogger LOGGER =
            BL.SDK.GetLogger(typeof(AddInEngineManagerImpl));

        /// <summary>
        /// Runs the query against the local database instance and wraps each returned object in an
        /// AddIn without touching any file; an empty result gives an empty collection.
        /// </summary>
        private BL.AddIn.IAddIns QueryAddInsFromRepository(string query, string repoToQuery)
        {            
            Repository.IRepository repo = RepositoryFactory.GetLocalDBInstance();

            IRepositoryObjectQuery reposQuery = repo.Query(query);            
            BL.Repository.IRepositoryObjectCollection queryResult = reposQuery.Execute();
            BL.AddIn.IAddIns addIns = new AddInsImpl();

            for (int i = 0; i < queryResult.Count; i++)
            {
                AddIn newAddIn = new AddIn(queryResult[i]);
                addIns.Add(newAddIn);
            }

            return addIns;
        }

        #region IAddInEngineManager Members

        public BL.AddIn.IAddIns GetAddIns()
        {
            StringBuilder query = new StringBuilder();
            // Matches the Type value the AddIn constructors store, which is the AddIn class's full
            // name.
            query.Append("SELECT * FROM dbo.Objects WHERE [Type] = '");
            query.Append(typeof(AddIn).FullName);
            query.Append("'");

            return QueryAddInsFromRepository(query.ToString(), null);
        }

        public BL.AddIn.IAddIn GetAddIn(Guid ID)
        {           
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM dbo.Objects WHERE [Type] = '");
            query.Append(typeof(AddIn).FullName);
            query.Append("' AND [Guid] = '");
            // The Guid is appended in its default hyphenated form without braces.
            query.Append(ID);
            query.Append("'");
            BL.AddIn.IAddIns addInList = 
                QueryAddInsFromRepository(query.ToString(), null);

            // No match gives null rather than an exception; with several matches only the first is
            // returned.
            if (addInList.Count == 0)
            {
                return null;
            }
            else
            {            
                return addInList[0];
            }
        }

        public BL.AddIn.IAddIn ImportAddInFromPackage(string packagePath)
        {    
            if (!File.Exists(packagePath))
            {
                throw new FileNotFoundException();
            }  
          
            // A new GUID per call keeps two imports, even of the same package, from writing into
            // the same folder.
            string addInTempDir = _TempDir + Guid.NewGuid().ToString() + @"\";

            //extract the addIn package to our temp directory
            Directory.CreateDirectory(addInTempDir);

            TorriRa.Utils.Zip.ZipReader reader 
                = new TorriRa.Utils.Zip.ZipReader(packagePath);
            byte[] buffer = new byte[4096];
            // Directory entries only create folders. File entries get their parent folder created
            // first, because a package may list a file before its folder entry or without one,
            // then are copied in 4 KB chunks until Read returns 0.
            while (reader.MoveNext())
            {
                Zip.ZipEntry entry = reader.Current;
                string entryPath = GetEntryPath(addInTempDir, entry.Name);
                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(entryPath);
                    continue;
                }

                string folder = Path.GetDirectoryName(entryPath);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                Stream output = File.Open(entryPath, FileMode.Create);
                int read = 0;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                }
                output.Close();
            }
            reader.Close();

            // look for a '.dll' file.. we should only find one
            string[] assemblyFiles = Directory.GetFiles(addInTempDir, "*.dll");

            AddIn addIn = null;
            // Exactly one DLL is required; the AddIn constructor then reads the add-in's identity
            // from it, rejects a Guid already in the local database and picks up .rdl files beside
            // it as templates.
            if (assemblyFiles.Length == 1)
            {
                addIn = new AddIn(assemblyFiles[0]);    
            }             
            else
            {
                LOGGER.Warn(" the AddIn is not created because"+
                    "addIn package contains 0 or more than 1 addIn dll.");
                throw new FileLoadException();
            }
                          
            return addIn;
        }

        /// <summary>
        /// Resolves an entry name against the extraction folder and rejects any result outside it:
        /// with base C:\R\AddInTemp\x\, entry lib/a.dll gives C:\R\AddInTemp\x\lib\a.dll, while
        /// ..\a.dll resolves to C:\R\AddInTemp\a.dll and throws InvalidDataException. Because
        /// baseDir ends with a backslash, which GetFullPath keeps, the compared prefix includes the
        /// separator.
        /// </summary>
        private static string GetEntryPath(string baseDir, string entryName)
        {
            string basePath = Path.GetFullPath(baseDir);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(
                    "The addIn package contains an entry outside its extraction folder: " + entryName);
            }
            return fullPath;
        }

        /// <summary>
        /// Removes every extracted package at once; a failure, such as a file still in use, is only
        /// logged, so callers get no exception.
        /// </summary>
        public void ClearAddInTempFolder()
        {
            try
            {
                if (Directory.Exists(_TempDir))
                {
                    Directory.Delete(_TempDir, true);
                }
            }
            catch (Exception e)
            {
                LOGGER.Warn("Error when trying to clean up the addIn temp directory.  Exception: "+e.Message);
            }
        }

        public bool RetrieveAddInsFromRemote(string remoteRepos)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM dbo.Objects WHERE [Type] = '");
            query.Append(typeof(AddIn).FullName);
            query.Append("'");

            // Unlike the lookups above, this uses the general repository instance and aims the
            // query at the repository whose id is parsed from remoteRepos; a string that is not a
            // GUID makes the Guid constructor throw FormatException.
            Repository.IRepository repo = RepositoryFactory.GetInstance();
            IRepositoryObjectQuery reposQuery = repo.Query(query.ToString());
            reposQuery.SetTargetedQuery(new Guid(remoteRepos));

            NDSRepository.IRepositoryObjectCollection objectsFromServer =
                reposQuery.Execute();

            // Save is called on each returned object; the result is true when at least one object
            // came back and false for none.
            foreach (NDSRepository.IRepositoryObject obj in objectsFromServer)
            {
                obj.Save();
            }

            return objectsFromServer.Count > 0;            
        }

        public bool RetrieveTemplatesFromRemote(string remoteRepos)
        {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT * FROM dbo.Objects WHERE [Type] = '");
            // Same steps as RetrieveAddInsFromRemote, but matching the AddInTemplate type name.
            query.Append(typeof(AddInTemplate).FullName);
            query.Append("'");

            Repository.IRepository repo = RepositoryFactory.GetInstance();
            IRepositoryObjectQuery reposQuery = repo.Query(query.ToString());
            reposQuery.SetTargetedQuery(new Guid(remoteRepos));

            NDSRepository.IRepositoryObjectCollection objectsFromServer =
                reposQuery.Execute();

            foreach (NDSRepository.IRepositoryObject obj in objectsFromServer)
            {
                obj.Save();
            }            

            return objectsFromServer.Count > 0;
        }

        #endregion

        #region IAddInEngineManager Members


        /// <summary>
        /// Returns a new random Guid on each call; nothing is stored.
        /// </summary>
        public Guid CreateAddInKeyCode()
        {
            return Guid.NewGuid();
        }

        #endregion
    }    
}
