// Stand-in for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql, not served): the provider
// manifest, which maps EDM primitive types to PostgreSQL store types and back.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Npgsql
{
    /// <summary>
    /// The PostgreSQL provider manifest: the store types the provider knows, their facets and their
    /// mapping to and from EDM primitive types. Byte has no PostgreSQL type of its own, so it is
    /// stored as "smallint", a synonym of int2 that this manifest keeps for Byte alone. DateTimeOffset
    /// is not mapped (Npgsql 4.1 reads timestamptz back as DateTime, which EF would reject).
    /// </summary>
    public sealed class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        /// <summary>The namespace of the store types ("Npgsql.int4" and so on).</summary>
        public const string StoreNamespace = "Npgsql";

        /// <summary>The escape character used in LIKE patterns that EF builds.</summary>
        public const char LikeEscapeChar = '\\';

        private const string ManifestXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<ProviderManifest Namespace=\"" + StoreNamespace + "\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\">" +
            "<Types>" +
            "<Type Name=\"bool\" PrimitiveTypeKind=\"Boolean\" />" +
            "<Type Name=\"smallint\" PrimitiveTypeKind=\"Byte\" />" +
            "<Type Name=\"int2\" PrimitiveTypeKind=\"Int16\" />" +
            "<Type Name=\"int4\" PrimitiveTypeKind=\"Int32\" />" +
            "<Type Name=\"int8\" PrimitiveTypeKind=\"Int64\" />" +
            "<Type Name=\"float4\" PrimitiveTypeKind=\"Single\" />" +
            "<Type Name=\"float8\" PrimitiveTypeKind=\"Double\" />" +
            "<Type Name=\"numeric\" PrimitiveTypeKind=\"Decimal\"><FacetDescriptions>" +
            "<Precision Minimum=\"1\" Maximum=\"255\" DefaultValue=\"18\" Constant=\"false\" />" +
            "<Scale Minimum=\"0\" Maximum=\"255\" DefaultValue=\"2\" Constant=\"false\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"text\" PrimitiveTypeKind=\"String\"><FacetDescriptions>" +
            "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"varchar\" PrimitiveTypeKind=\"String\"><FacetDescriptions>" +
            "<MaxLength Minimum=\"1\" Maximum=\"10485760\" DefaultValue=\"4000\" Constant=\"false\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"bpchar\" PrimitiveTypeKind=\"String\"><FacetDescriptions>" +
            "<MaxLength Minimum=\"1\" Maximum=\"10485760\" DefaultValue=\"1\" Constant=\"false\" />" +
            "<Unicode DefaultValue=\"true\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"true\" Constant=\"true\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"bytea\" PrimitiveTypeKind=\"Binary\"><FacetDescriptions>" +
            "<MaxLength DefaultValue=\"2147483647\" Constant=\"true\" />" +
            "<FixedLength DefaultValue=\"false\" Constant=\"true\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"timestamp\" PrimitiveTypeKind=\"DateTime\"><FacetDescriptions>" +
            "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"interval\" PrimitiveTypeKind=\"Time\"><FacetDescriptions>" +
            "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"6\" Constant=\"false\" />" +
            "</FacetDescriptions></Type>" +
            "<Type Name=\"uuid\" PrimitiveTypeKind=\"Guid\" />" +
            "</Types>" +
            "</ProviderManifest>";

        private readonly Dictionary<string, PrimitiveType> _storeTypes;

        /// <summary>Creates the manifest for the given token (the server version).</summary>
        public NpgsqlProviderManifest(string manifestToken)
            : base(XmlReader.Create(new StringReader(ManifestXml)))
        {
            ManifestToken = manifestToken;
            _storeTypes = GetStoreTypes().ToDictionary(t => t.Name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The manifest token this manifest was made for.</summary>
        public string ManifestToken { get; }

        /// <summary>Maps a store type usage to its EDM type usage, facets included.</summary>
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            if (storeType == null)
            {
                throw new ArgumentNullException(nameof(storeType));
            }
            var storePrimitive = storeType.EdmType as PrimitiveType;
            if (storePrimitive == null || !_storeTypes.ContainsKey(storePrimitive.Name))
            {
                throw new ProviderIncompatibleException("The PostgreSQL provider does not know the store type " + storeType.EdmType.FullName + ".");
            }
            var edm = PrimitiveType.GetEdmPrimitiveType(storePrimitive.PrimitiveTypeKind);
            switch (storePrimitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    if (storePrimitive.Name == "text")
                    {
                        return TypeUsage.CreateStringTypeUsage(edm, true, false);
                    }
                    var maxLength = GetInt(storeType, "MaxLength");
                    var fixedLength = storePrimitive.Name == "bpchar";
                    return maxLength.HasValue
                        ? TypeUsage.CreateStringTypeUsage(edm, true, fixedLength, maxLength.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, fixedLength);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case PrimitiveTypeKind.Decimal:
                    var precision = GetInt(storeType, "Precision");
                    var scale = GetInt(storeType, "Scale");
                    return precision.HasValue && scale.HasValue
                        ? TypeUsage.CreateDecimalTypeUsage(edm, (byte)precision.Value, (byte)scale.Value)
                        : TypeUsage.CreateDecimalTypeUsage(edm);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(edm, (byte?)GetInt(storeType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(edm, (byte?)GetInt(storeType, "Precision"));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        /// <summary>Maps an EDM type usage to the store type usage that holds it.</summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            if (edmType == null)
            {
                throw new ArgumentNullException(nameof(edmType));
            }
            var primitive = edmType.EdmType as PrimitiveType;
            if (primitive == null)
            {
                throw new ProviderIncompatibleException("The PostgreSQL provider cannot store the type " + edmType.EdmType.FullName + ".");
            }
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                    return Default("bool");
                case PrimitiveTypeKind.Byte:
                    return Default("smallint");
                case PrimitiveTypeKind.Int16:
                    return Default("int2");
                case PrimitiveTypeKind.Int32:
                    return Default("int4");
                case PrimitiveTypeKind.Int64:
                    return Default("int8");
                case PrimitiveTypeKind.Single:
                    return Default("float4");
                case PrimitiveTypeKind.Double:
                    return Default("float8");
                case PrimitiveTypeKind.Guid:
                    return Default("uuid");
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDateTimeTypeUsage(_storeTypes["timestamp"], (byte?)GetInt(edmType, "Precision"));
                case PrimitiveTypeKind.Time:
                    return TypeUsage.CreateTimeTypeUsage(_storeTypes["interval"], (byte?)GetInt(edmType, "Precision"));
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(_storeTypes["bytea"], false);
                case PrimitiveTypeKind.Decimal:
                    {
                        var precision = GetInt(edmType, "Precision");
                        var scale = GetInt(edmType, "Scale");
                        return TypeUsage.CreateDecimalTypeUsage(_storeTypes["numeric"], (byte)(precision ?? 18), (byte)(scale ?? 2));
                    }
                case PrimitiveTypeKind.String:
                    {
                        var maxLength = GetInt(edmType, "MaxLength");
                        var fixedLength = GetBool(edmType, "FixedLength") ?? false;
                        if (maxLength == null)
                        {
                            return TypeUsage.CreateStringTypeUsage(_storeTypes["text"], true, false);
                        }
                        return TypeUsage.CreateStringTypeUsage(_storeTypes[fixedLength ? "bpchar" : "varchar"], true, fixedLength, maxLength.Value);
                    }
                default:
                    throw new NotSupportedException("The PostgreSQL provider cannot store the type " + primitive.FullName + ".");
            }
        }

        /// <summary>EF builds LIKE patterns for Contains/StartsWith/EndsWith with this escape.</summary>
        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = LikeEscapeChar;
            return true;
        }

        /// <summary>Escapes the LIKE wildcards and the escape character itself.</summary>
        public override string EscapeLikeArgument(string argument)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(nameof(argument));
            }
            var sb = new StringBuilder(argument.Length);
            foreach (var c in argument)
            {
                if (c == LikeEscapeChar || c == '%' || c == '_')
                {
                    sb.Append(LikeEscapeChar);
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Contains on a list of constants becomes IN (...).</summary>
        public override bool SupportsInExpression()
        {
            return true;
        }

        /// <summary>Store schema information (for database-first tools) is not provided.</summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("The PostgreSQL provider stand-in does not provide " + informationType + ".");
        }

        private TypeUsage Default(string name)
        {
            return TypeUsage.CreateDefaultTypeUsage(_storeTypes[name]);
        }

        private static int? GetInt(TypeUsage type, string facetName)
        {
            Facet facet;
            if (type.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
            {
                return Convert.ToInt32(facet.Value);
            }
            return null;
        }

        private static bool? GetBool(TypeUsage type, string facetName)
        {
            Facet facet;
            if (type.Facets.TryGetValue(facetName, false, out facet) && facet.Value is bool)
            {
                return (bool)facet.Value;
            }
            return null;
        }
    }
}
