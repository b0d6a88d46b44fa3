/*
 * Hands out two process-wide Repository objects: a main one and a local-database one. Both are
 * built once inside a nested class whose static constructor the runtime runs on first field
 * access. Each accessor turns a failed construction into a RepositoryException, then calls Create
 * on the shared object before returning it. It passes true for the main instance and false for the
 * local one.
 */
using System;
using System.ServiceModel;
using System.Data.SqlClient;
using System.IO;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;


namespace TorriRa.Repository
{
    public sealed class RepositoryFactory
    {
        public static IRepository GetInstance()
        {
            Repository rep;
            try
            {
                rep = Nested.instance;
            }
            catch (TypeInitializationException ex)
            {
                throw new RepositoryException(ex, "Repository.Error.Initialization");
            }
            // Create runs on every call, not only the first, because the shared instance is
            // fetched anew each time.
            rep.Create(true);
            return rep;
        }

        internal static Repository GetInstanceInternal()
        {
            Repository rep;
            try
            {
                rep = Nested.instance;
            }
            catch (TypeInitializationException ex)
            {
                throw new RepositoryException(ex, "Repository.Error.Initialization");
            }
            rep.Create(true);
            return rep;
        }

        /// <summary>
        /// Same pattern as the main accessors, but it returns the second shared object and calls
        /// Create with false.
        /// </summary>
        internal static Repository GetLocalDBInstance()
        {
            Repository rep;
            try
            {
                rep = Nested.localDBInstance;
            }
            catch (TypeInitializationException ex)
            {
                throw new RepositoryException(ex, "Repository.Error.Initialization");
            }
            rep.Create(false);
            return rep;
        }

        private class Nested
        {
            static internal readonly Repository instance;
            static internal readonly Repository localDBInstance;

            /// <summary>
            /// The runtime runs this once, even under concurrent first access; if it throws, every
            /// later access to Nested throws TypeInitializationException again.
            /// </summary>
            static Nested()
            {
                instance = new Repository();
                localDBInstance = new Repository();
            }
        }
    }
}
