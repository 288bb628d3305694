// Stand-in Entity Framework provider for PostgreSQL over Npgsql, for System.Data.Entity: the store types
// of the model and SQL for the command trees it produces (a scan with its projection, inserts, and
// updates and deletes by key). Every value goes as a parameter.
using System;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Npgsql;

namespace PostgresEntityProvider
{
    public sealed class ProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly ProviderFactory Instance = new ProviderFactory();

        /// <summary>Mono's System.Data.Entity lacks its schema files; they are read from Entity Framework 6's assembly.</summary>
        static ProviderFactory()
        {
            AppDomain.CurrentDomain.ResourceResolve += (sender, e) =>
                e.Name.StartsWith("System.Data.Resources.") ? Assembly.Load("EntityFramework") : null;
        }

        public override DbConnection CreateConnection() => new NpgsqlConnection();

        public override DbCommand CreateCommand() => new NpgsqlCommand();

        public override DbParameter CreateParameter() => new NpgsqlParameter();

        public object GetService(Type serviceType) => serviceType == typeof(DbProviderServices) ? Services.Instance : null;
    }

    sealed class Services : DbProviderServices
    {
        internal static readonly Services Instance = new Services();

        /// <summary>
        /// The connection is ignored and the token is always "15", unlike Npgsql's provider, which
        /// reads the token from the server version of the opened connection.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "15";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new Manifest();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            CreateCommandDefinition(new SqlGenerator().Generate(commandTree));
    }

    sealed class Manifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// Only five store types are declared, so a model property of any other kind finds no store
        /// type and GetStoreType throws from First, whereas Npgsql's manifest maps many more
        /// PostgreSQL types.
        /// </summary>
        const string Xml = @"<ProviderManifest Namespace='PostgreSQL' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'>
  <Types>
    <Type Name='uuid' PrimitiveTypeKind='Guid'/>
    <Type Name='bool' PrimitiveTypeKind='Boolean'/>
    <Type Name='int4' PrimitiveTypeKind='Int32'/>
    <Type Name='timestamp' PrimitiveTypeKind='DateTime'>
      <FacetDescriptions><Precision Minimum='0' Maximum='6' DefaultValue='6' Constant='false'/></FacetDescriptions>
    </Type>
    <Type Name='varchar' PrimitiveTypeKind='String'>
      <FacetDescriptions>
        <MaxLength Minimum='1' Maximum='10485760' DefaultValue='10485760' Constant='false'/>
        <Unicode DefaultValue='true' Constant='true'/>
        <FixedLength DefaultValue='false' Constant='true'/>
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        internal Manifest() : base(XmlReader.Create(new StringReader(Xml)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType) =>
            TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));

        /// <summary>
        /// Facets of the model type, such as MaxLength or Precision, are dropped here, because only
        /// the type's default usage is returned.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType) =>
            TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind));

        protected override XmlReader GetDbInformation(string informationType) => throw new NotSupportedException(informationType);
    }

    sealed class SqlGenerator
    {
        readonly NpgsqlCommand command = new NpgsqlCommand();

        internal DbCommand Generate(DbCommandTree tree)
        {
            switch (tree)
            {
                case DbQueryCommandTree query:
                    command.CommandText = Sql(query.Query);
                    break;
                case DbInsertCommandTree insert:
                    var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                    command.CommandText = $"INSERT INTO {Sql(insert.Target.Expression)} ({string.Join(", ", clauses.Select(c => Column(c.Property)))})"
                        + $" VALUES ({string.Join(", ", clauses.Select(c => Sql(c.Value)))})";
                    break;
                case DbUpdateCommandTree update:
                    command.CommandText = $"UPDATE {Target(update.Target)}"
                        + $" SET {string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Column(c.Property) + " = " + Sql(c.Value)))}"
                        + $" WHERE {Sql(update.Predicate)}";
                    break;
                case DbDeleteCommandTree delete:
                    command.CommandText = $"DELETE FROM {Target(delete.Target)} WHERE {Sql(delete.Predicate)}";
                    break;
                default:
                    throw new NotSupportedException(tree.GetType().Name);
            }
            return command;
        }

        string Target(DbExpressionBinding binding) => Sql(binding.Expression) + " AS " + Quote(binding.VariableName);

        static string Column(DbExpression property) => Quote(((DbPropertyExpression)property).Property.Name);

        string Sql(DbExpression expression)
        {
            switch (expression)
            {
                case DbProjectExpression project:
                    var row = (DbNewInstanceExpression)project.Projection;
                    var columns = ((RowType)row.ResultType.EdmType).Properties;
                    return $"SELECT {string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(columns[i].Name)))} FROM {Target(project.Input)}";
                case DbScanExpression scan:
                    return Quote(scan.Target.Name);
                case DbPropertyExpression property:
                    return Sql(property.Instance) + "." + Quote(property.Property.Name);
                case DbVariableReferenceExpression variable:
                    return Quote(variable.VariableName);
                case DbComparisonExpression equals when equals.ExpressionKind == DbExpressionKind.Equals:
                    return $"({Sql(equals.Left)} = {Sql(equals.Right)})";
                case DbAndExpression and:
                    return $"({Sql(and.Left)} AND {Sql(and.Right)})";
                case DbNullExpression _:
                    return "NULL";
                case DbConstantExpression constant:
                    var name = "p" + command.Parameters.Count;
                    command.Parameters.AddWithValue(name, constant.Value);
                    return "@" + name;
                // Only the expression kinds above become SQL, and any other, such as a filter,
                // join or sort, throws NotSupportedException, whereas Npgsql's provider translates
                // them.
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }

        static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    }
}
