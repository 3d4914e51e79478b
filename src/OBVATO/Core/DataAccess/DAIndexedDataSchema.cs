using System;
using System.Data.Common;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Classe de base pour les schémas indexed data
    /// </summary>
    public abstract class DAIndexedDataSchema: DASchema
    {
        /// <summary>
        /// Constructeur, stockage en argument
        /// </summary>
        /// <param name="schemaType">type du schéma</param>
        /// <param name="name">nom de schéma</param>
        /// <param name="version">version de schéma</param>
        /// <param name="storage">object de stockage</param>
        public DAIndexedDataSchema(Type schemaType, string name, Version version, DbStorage storage)
            : base(schemaType, name, version, storage) { }

        /// <summary>
        /// Supprime les indexes Full-Text-Search de tables contenues dans le schéma
        /// de données indexées.
        /// </summary>
        /// <param name="entity">syntaxe : L'enregistrement donné. Si non spécifié, tous les
        ///        index d'enregistrement sont supprimés.</param>
        internal void RemoveTableIndexes(Enum entity = null)
        {
            // The method logger is disposed when the using block ends. This ends the method log
            // even if the command throws.
            using (LoggerHelper.CreateMethodLogger(Log, nameof(RemoveTableIndexes)))
            {
                // A null entity asks the subclass to remove the indexes of every table in the
                // schema.
                QueryBuilder query = BuildRemoveTableIndexesQuery(entity);

                // A null builder means the subclass has no index to remove. This is the default
                // returned by the base class.
                if (query != null)
                {
                    string commandText = query.CommandText;
                    // An empty script is skipped so that no blank command is sent to the database.
                    if (!string.IsNullOrEmpty(commandText))
                    {
                        using (DbCommand cmd = Storage.CreateCommand())
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.CommandText = commandText;
                            // The command is built with the storage's CreateCommand. Any database
                            // error is not caught here and reaches the caller.
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Crée les indexes Full-Text-Search de tables contenues dans le schéma
        /// de données indexées. Cette méthode supprime les anciens indexes s'ils existent déjà.
        /// </summary>
        /// <param name="entity">syntaxe : L'enregistrement donné. Si non spécifié, tous les
        ///        index d'enregistrement sont créés.</param>
        internal void CreateTableIndexes(Enum entity = null)
        {
            // The log scope closes when the using block ends, including when the create command
            // fails.
            using (LoggerHelper.CreateMethodLogger(Log, nameof(CreateTableIndexes)))
            {
                // The documented removal of old indexes has to be part of this builder's script,
                // because nothing here calls RemoveTableIndexes first.
                QueryBuilder query = BuildCreateTableIndexesQuery(entity);

                // Null or empty command text means there is nothing to create, and the method
                // returns without touching the database.
                if (query != null)
                {
                    string commandText = query.CommandText;
                    if (!string.IsNullOrEmpty(commandText))
                    {
                        using (DbCommand cmd = Storage.CreateCommand())
                        {
                            cmd.CommandType = System.Data.CommandType.Text;
                            cmd.CommandText = commandText;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Construit la requête de suppression des index Full-Text-Search de tables contenus dans le schéma
        /// de données indexées. 
        /// </summary>.
        /// <param name="entity">syntaxe : L'enregistrement donné. Si non spécifié, tous les
        ///        index d'enregistrement sont supprimés.</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            // The default is null, so schemas that do not override this run no removal.
            return null;
        }

        /// <summary>
        /// Construit la requête de création d'index Full-Text-Search de tables contenus dans le schéma
        /// de données indexées.
        /// </summary>
        /// <param name="entity">syntaxe : L'enregistrement donné. Si non spécifié, tous les
        ///        index d'enregistrement sont créés.</param>
        /// <returns></returns>
        protected virtual QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            // The default is null, so schemas that do not override this create no index.
            return null;
        }
    }
}
