using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Implements the <see cref="Product"/>.
    /// </summary>
    public sealed class RelatedProduct : Product
    {
        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>The quantity.</value>
        public int Quantity { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public RelatedProductType Type { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelatedProduct"/> class.
        /// </summary>
        public RelatedProduct()
        {
            Type = RelatedProductType.Undefined;
            Quantity = 0;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to check for the equality.</param>
        /// <returns><c>true</c> if objects are equal; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Exact type match, so a derived or base Product instance is never equal to a
            // RelatedProduct even with the same field values.
            if (obj.GetType() != GetType())
                return false;
            return Equals(obj as RelatedProduct);
        }

        /// <summary>
        /// Determines whether the specified <see cref="RelatedProduct"/> is equal to the current object.
        /// </summary>
        /// <param name="other">The <see cref="RelatedProduct"/> to compare the current <see cref="T:System.Object"/> with.</param>
        /// <returns><c>true</c> if the specified <see cref="RelatedProduct"/> is equal to the current <see cref="T:System.Object"/>; otherwise, <c>false</c>.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "To compare objects it is required to do complicated equality checking")]
        private bool Equals(RelatedProduct other)
        {
            return base.Equals(other)
                && Quantity == other.Quantity
                && Type == other.Type;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"/>.</returns>
        public override int GetHashCode()
        {
            // Mixes the base hash with Quantity and Type using the multiplier 397, matching the
            // fields that Equals compares; e.g. base 1, Quantity 2, Type Mandatory (2) gives ((397
            // ^ 2) * 397) ^ 2.
            return ((base.GetHashCode() * 397 ^ Quantity) * 397) ^ ((int)Type);
        }

        /// <summary>
        /// Writes data in XML format.
        /// </summary>
        /// <returns>
        /// The XML string or <see langword="null"/>.
        /// </returns>
        public override string ToXML()
        {
            // ToJSON wraps the data under a single root property, which DeserializeXmlNode needs
            // to build one XML root element.
            var xmlDoc = JsonConvert.DeserializeXmlNode(ToJSON());
            var doc = new XmlDocument();
            // The declaration is appended first so it precedes the root element in the output.
            var declaration = doc.CreateXmlDeclaration("1.0", "utf-8", "no");
            doc.AppendChild(declaration);
            // Selects the root element named after the class, which matches the wrapper property
            // written by ToJSON.
            var xmlNode = xmlDoc.SelectSingleNode(typeof(RelatedProduct).Name);
            // Nodes from another document must be imported before they can be appended here.
            var node = doc.ImportNode(xmlNode, true);
            doc.AppendChild(node);
            return doc.OuterXml;
        }

        /// <summary>
        /// Converts instance of object to json.
        /// </summary>
        /// <returns>
        /// The JSON string.
        /// </returns>
        internal override string ToJSON()
        {
            var data = JsonConvert.SerializeObject(this);
            // Braces are doubled to escape them in the format string; e.g. Name "RelatedProduct"
            // and data {"Quantity":2} give {"RelatedProduct":{"Quantity":2}}.
            return string.Format("{{\"{0}\":{1}}}", typeof(RelatedProduct).Name, data);
        }
        /// <summary>
        /// Gets human-readable string.
        /// </summary>
        /// <returns><see cref="string" />.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            var details = new StringBuilder(3000);
            // DeclaredOnly lists just Quantity and Type here; the inherited members come from
            // base.ToString below.
            foreach (var p in typeof(RelatedProduct).GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance))
            {
                details.AppendFormat("[{0}:{1}] ", p.Name, p.GetValue(this, null));
            }
            details.Append(base.ToString());
            return details.ToString();
        }
    }
}
