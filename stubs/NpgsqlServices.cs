// Stand-in for the EntityFramework6.Npgsql provider, which no registry here serves: the least of an EF6 provider
// for PostgreSQL that creates the database, runs the migrations and sends this program's commands and queries.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.SqlServer;
using System.Linq;
using static Npgsql.NpgsqlServices;

namespace Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        public NpgsqlServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(
                () => new NpgsqlMigrationSqlGenerator(), "Npgsql"));
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The manifest token is fixed here and the connection is never read; the real provider
            // takes it from the server's version.
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // Store types come from the SQL Server provider's manifest in this stub; the real
            // provider answers with its own PostgreSQL manifest.
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return (long)OnServer(connection, "SELECT count(*) FROM pg_database WHERE datname = @name") > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            OnServer(connection, "CREATE DATABASE " + Quote(connection.Database));
        }

        private static object OnServer(DbConnection connection, string sql)
        {
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString) { Database = "postgres" };
            using (var server = new NpgsqlConnection(builder.ConnectionString))
            using (var command = new NpgsqlCommand(sql, server))
            {
                server.Open();
                command.Parameters.AddWithValue("name", connection.Database);
                return command.ExecuteScalar();
            }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            command.CommandText = new SqlWriter { Command = command }.Write(commandTree);
            command.Parameters.AddRange(commandTree.Parameters.Select(p => new NpgsqlParameter { ParameterName = p.Key }).ToArray());
            return CreateCommandDefinition(command);
        }

        internal static string Quote(string name)
        {
            return "\"" + name + "\"";
        }

        // "dbo.T_ISSUE" is "dbo"."T_ISSUE"
        internal static string QuoteTable(string name)
        {
            return string.Join(".", name.Split(new[] { '.' }, 2).Select(Quote));
        }

        internal static string List(IEnumerable<string> names)
        {
            return string.Join(", ", names.Select(Quote));
        }
    }

    // PostgreSQL for a command tree: each nested input becomes a subquery named by its binding's variable.
    internal class SqlWriter
    {
        // Holds the constants as parameters; without one they are written as literals.
        public NpgsqlCommand Command;

        public string Write(DbCommandTree tree)
        {
            var insert = tree as DbInsertCommandTree;
            if (insert == null)
            {
                return Sql(((DbQueryCommandTree)tree).Query);
            }
            var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
            return "INSERT INTO " + From(insert.Target) + " (" + List(clauses.Select(c => ((DbPropertyExpression)c.Property).Property.Name))
                + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")"
                + (insert.Returning == null ? "" : " RETURNING " + Columns((DbNewInstanceExpression)insert.Returning));
        }

        private string From(DbExpressionBinding binding)
        {
            return From(binding.Expression, binding.VariableName);
        }

        private string From(DbExpression input, string name)
        {
            var scan = input as DbScanExpression;
            return (scan != null ? Quote(scan.Target.Schema) + "." + Quote(scan.Target.Table) : "(" + Sql(input) + ")") + " AS " + Quote(name);
        }

        private string Columns(DbNewInstanceExpression row)
        {
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(names[i].Name)));
        }

        private string Sql(DbExpression e)
        {
            switch (e)
            {
                case DbScanExpression scan:
                    return "SELECT * FROM " + From(scan, "Scan");
                case DbFilterExpression filter:
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbProjectExpression project:
                    return "SELECT " + Columns((DbNewInstanceExpression)project.Projection) + " FROM " + From(project.Input);
                case DbSortExpression sort:
                    return "SELECT * FROM " + From(sort.Input) + " ORDER BY "
                        + string.Join(", ", sort.SortOrder.Select(k => Sql(k.Expression) + (k.Ascending ? "" : " DESC")));
                case DbLimitExpression limit:
                    return Sql(limit.Argument) + " LIMIT " + Sql(limit.Limit);
                case DbGroupByExpression group:
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    // Every aggregate is written as COUNT(*) whatever its function, unlike the
                    // real provider, which writes each aggregate as given.
                    return "SELECT " + string.Join(", ", group.Aggregates.Select((a, i) => "COUNT(*) AS " + Quote(names[i].Name)))
                        + " FROM " + From(group.Input.Expression, group.Input.VariableName);
                case DbNewInstanceExpression table:
                    return "SELECT " + string.Join(", ", table.Arguments.Select(Sql));
                case DbPropertyExpression property:
                    return Quote(((DbVariableReferenceExpression)property.Instance).VariableName) + "." + Quote(property.Property.Name);
                case DbConstantExpression constant:
                    return Value(constant.Value);
                case DbParameterReferenceExpression parameter:
                    return "@" + parameter.ParameterName;
                case DbComparisonExpression equals when e.ExpressionKind == DbExpressionKind.Equals:
                    return "(" + Sql(equals.Left) + " = " + Sql(equals.Right) + ")";
                case DbAndExpression and:
                    return "(" + Sql(and.Left) + " AND " + Sql(and.Right) + ")";
                case DbNotExpression not:
                    return "(NOT " + Sql(not.Argument) + ")";
                case DbIsNullExpression isNull:
                    return "(" + Sql(isNull.Argument) + " IS NULL)";
                case DbIsEmptyExpression isEmpty:
                    return "(NOT EXISTS (" + Sql(isEmpty.Argument) + "))";
                case DbCaseExpression c:
                    return "(CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(c.Then[i]))) + " ELSE " + Sql(c.Else) + " END)";
                default:
                    // Only the expression kinds above are written and any other throws, where the
                    // real provider translates the full range of EF query trees.
                    throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        private string Value(object value)
        {
            if (Command != null)
            {
                return "@" + Command.Parameters.AddWithValue("p" + Command.Parameters.Count, value).ParameterName;
            }
            var bytes = value as byte[];
            return bytes != null ? "'\\x" + BitConverter.ToString(bytes).Replace("-", "") + "'::bytea" : "'" + ((string)value).Replace("'", "''") + "'";
        }
    }

    internal class NpgsqlMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            return migrationOperations.Select(o => new MigrationStatement { Sql = Sql(o) });
        }

        private static string Sql(MigrationOperation operation)
        {
            switch (operation)
            {
                case CreateTableOperation create:
                    return "CREATE SCHEMA IF NOT EXISTS " + Quote(create.Name.Split('.')[0]) + "; CREATE TABLE " + QuoteTable(create.Name)
                        + " (" + string.Join(", ", create.Columns.Select(Column)) + ", PRIMARY KEY (" + List(create.PrimaryKey.Columns) + "))";
                case AddForeignKeyOperation add:
                    return "ALTER TABLE " + QuoteTable(add.DependentTable) + " ADD CONSTRAINT " + Quote(add.Name) + " FOREIGN KEY (" + List(add.DependentColumns)
                        + ") REFERENCES " + QuoteTable(add.PrincipalTable) + " (" + List(add.PrincipalColumns) + ")" + (add.CascadeDelete ? " ON DELETE CASCADE" : "");
                case DropForeignKeyOperation drop:
                    return "ALTER TABLE " + QuoteTable(drop.DependentTable) + " DROP CONSTRAINT " + Quote(drop.Name);
                case CreateIndexOperation index:
                    return "CREATE INDEX " + Quote(index.Name) + " ON " + QuoteTable(index.Table) + " (" + List(index.Columns) + ")";
                case DropIndexOperation drop:
                    return "DROP INDEX " + Quote(drop.Table.Split('.')[0]) + "." + Quote(drop.Name);
                case DropTableOperation drop:
                    return "DROP TABLE " + QuoteTable(drop.Name);
                case HistoryOperation history:
                    return string.Join("; ", history.CommandTrees.Select(new SqlWriter().Write));
                default:
                    // Any other operation throws here; the real generator covers more operation
                    // types.
                    throw new NotSupportedException(operation.GetType().Name);
            }
        }

        private static string Column(ColumnModel column)
        {
            var kind = column.Type;
            // Only bigint, timestamp and bytea are told apart, and every other type becomes
            // varchar or text; the real generator maps each primitive type to its own PostgreSQL
            // type.
            var type = kind == PrimitiveTypeKind.Int64 ? "bigint" : kind == PrimitiveTypeKind.DateTime ? "timestamp" : kind == PrimitiveTypeKind.Binary ? "bytea"
                : column.MaxLength.HasValue ? "varchar(" + column.MaxLength + ")" : "text";
            return Quote(column.Name) + " " + type + (column.IsIdentity ? " GENERATED BY DEFAULT AS IDENTITY" : "") + (column.IsNullable == false ? " NOT NULL" : "");
        }
    }
}
