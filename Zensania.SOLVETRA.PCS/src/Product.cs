/*
 * Holds one catalog item: its codes, texts, sizes, clearances, price, quantity, flags and a map of
 * extra attributes, and moves it in and out of binary serialization, JSON and XML. GetObjectData
 * writes one named entry per property, and the protected constructor first applies the defaults of
 * the public constructor and then reads back only the entries it finds, so older or partial
 * streams still load. Equals and GetHashCode form a pair for use in hashed collections: the hash
 * only reads members that plain Equals compares, and maps null to the value Equals treats as equal
 * to it. ToXML is built on ToJSON, which wraps the object under a single root property.
 */
using CefSharp;
using CefSharp.WinForms;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;

namespace Zensania.SOLVETRA.PCS
{
    #region Product

    /// <summary>
    /// Summary description for Product.
    /// </summary>
    [Serializable]
    public class Product : ISerializable
    {
        /// <summary>
        /// Free key/value pairs. The public constructor starts it empty, and Equals compares it as
        /// an unordered set of pairs.
        /// </summary>
        public Dictionary<string, string> Attributes { get; set; }
        public string BehaviorTaxon { get; set; }
        public int? BlindPull { get; set; }
        /// <summary>
        /// Compared by Equals only when includeCatalog is true, and never read by GetHashCode;
        /// ToString reads it, and its Company, only when Name and SessionId are both empty.
        /// </summary>
        public CatalogVersion Catalog { get; set; }
        public int? ClearanceBack { get; set; }
        public int? ClearanceBottom { get; set; }
        public int? ClearanceFront { get; set; }
        public int? ClearanceLeft { get; set; }
        public int? ClearanceRight { get; set; }
        public int? ClearanceTop { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Like the other nullable sizes, clearances and offsets, Equals treats a missing value and
        /// a zero or negative value as the same, so null Depth equals Depth 0 or Depth -3.
        /// </summary>
        public int? Depth { get; set; }
        public int? Depth2 { get; set; }
        public string Description { get; set; }
        public int? ExactDepth { get; set; }
        public int? ExactDepth2 { get; set; }
        public int? ExactHeight { get; set; }
        public int? ExactWidth { get; set; }
        public int? ExactWidth2 { get; set; }
        /// <summary>
        /// flag to display glass etc.
        /// </summary>
        public bool HasGraphics { get; set; }
        public int? Height { get; set; }
        public int? InOut { get; set; }
        public bool IsConfigurable { get; set; }
        public bool IsCatalogConfigurable { get; set; }
        /// <summary>
        /// Not compared by Equals and not hashed, so two products that differ only here are equal.
        /// </summary>
        public string ItemCode { get; set; }
        public string ItemType { get; set; }
        public string LongDescription { get; set; }
        public string Name { get; set; }
        public string OrderCode { get; set; }
        public string OrderLineType { get; set; }
        public string Ori { get; set; }
        public string Pos { get; set; }
        public decimal? Price { get; set; }
        /// <summary>
        /// Unsigned, so the "zero or less" rule in Equals can only match 0.
        /// </summary>
        public uint? Quantity { get; set; }
        /// <summary>
        /// Not part of Equals or the hash; ToString prints it after Name.
        /// </summary>
        public string SessionId { get; set; }
        public string ShortDescription { get; set; }
        public int? UpDown { get; set; }
        /// <summary>
        /// Not compared by Equals, so two items that differ only in UUID count as the same product.
        /// </summary>
        public string UUID { get; set; }
        public int? Width { get; set; }
        public int? Width2 { get; set; }
        /// <summary>
        /// The three image links are compared only when Equals is called with includeCatalog true.
        /// </summary>
        public string SmallImageURL { get; set;  }
        public string MediumImageURL { get; set; }
        public string LargeImageURL { get; set; }
        #region Constructors

        /// <summary>
        /// Sets the defaults that the deserialization constructor builds on: an empty attribute
        /// map, an empty Description, HasGraphics true and the remaining properties null or false.
        /// </summary>
        public Product() : base()
        {
            Attributes = new Dictionary<string, string>();
            BehaviorTaxon = null;
            Description = string.Empty;
            // A stream with no HasGraphics entry therefore loads as true, not false.
            HasGraphics = true;
            // The chained assignment sets both flags to false.
            IsConfigurable = IsCatalogConfigurable = false;
            ItemCode = null;
            ItemType = null;
            LongDescription = null;
            OrderCode = null;
            OrderLineType = null;
            Price = null;
            Quantity = null;
            ShortDescription = null;
            SmallImageURL = null;
            MediumImageURL = null;
            LargeImageURL = null;
        }

        /// <summary>
        /// Runs this() first, so each property whose entry is absent keeps its default. Each entry
        /// is looked up by its exact name, as written by GetObjectData.
        /// </summary>
        protected Product(SerializationInfo info, StreamingContext context) : this()
        {
            // The check is needed because SerializationInfo.GetValue throws when the name is
            // absent; skipping lets a missing entry fall back to the default.
            if (HasSerializationInfo(info, "Attributes"))
            {
                // Replaces the empty dictionary from this() with the stored one.
                Attributes = (Dictionary<string, string>)info.GetValue("Attributes", typeof(Dictionary<string, string>));
            }
            if (HasSerializationInfo(info, "BehaviorTaxon"))
            {
                BehaviorTaxon = (string)info.GetValue("BehaviorTaxon", typeof(string));
            }
            if (HasSerializationInfo(info, "BlindPull"))
            {
                BlindPull = (int?)info.GetValue("BlindPull", typeof(int?));
            }
            if (HasSerializationInfo(info, "Catalog"))
            {
                // The formatter rebuilds the CatalogVersion object graph that GetObjectData
                // stored.
                Catalog = (CatalogVersion)info.GetValue("Catalog", typeof(CatalogVersion));
            }
            if (HasSerializationInfo(info, "ClearanceBack"))
            {
                ClearanceBack = (int?)info.GetValue("ClearanceBack", typeof(int?));
            }
            if (HasSerializationInfo(info, "ClearanceBottom"))
            {
                ClearanceBottom = (int?)info.GetValue("ClearanceBottom", typeof(int?));
            }
            if (HasSerializationInfo(info, "ClearanceFront"))
            {
                ClearanceFront = (int?)info.GetValue("ClearanceFront", typeof(int?));
            }
            if (HasSerializationInfo(info, "ClearanceLeft"))
            {
                ClearanceLeft = (int?)info.GetValue("ClearanceLeft", typeof(int?));
            }
            if (HasSerializationInfo(info, "ClearanceRight"))
            {
                ClearanceRight = (int?)info.GetValue("ClearanceRight", typeof(int?));
            }
            if (HasSerializationInfo(info, "ClearanceTop"))
            {
                ClearanceTop = (int?)info.GetValue("ClearanceTop", typeof(int?));
            }
            if (HasSerializationInfo(info, "Code"))
            {
                Code = (string)info.GetValue("Code", typeof(string));
            }
            if (HasSerializationInfo(info, "Depth"))
            {
                Depth = (int?)info.GetValue("Depth", typeof(int?));
            }
            if (HasSerializationInfo(info, "Depth2"))
            {
                Depth2 = (int?)info.GetValue("Depth2", typeof(int?));
            }
            if (HasSerializationInfo(info, "Description"))
            {
                Description = (string)info.GetValue("Description", typeof(string));
            }
            if (HasSerializationInfo(info, "ExactDepth"))
            {
                ExactDepth = (int?)info.GetValue("ExactDepth", typeof(int?));
            }
            if (HasSerializationInfo(info, "ExactDepth2"))
            {
                ExactDepth2 = (int?)info.GetValue("ExactDepth2", typeof(int?));
            }
            if (HasSerializationInfo(info, "ExactHeight"))
            {
                ExactHeight = (int?)info.GetValue("ExactHeight", typeof(int?));
            }
            if (HasSerializationInfo(info, "ExactWidth"))
            {
                ExactWidth = (int?)info.GetValue("ExactWidth", typeof(int?));
            }
            if (HasSerializationInfo(info, "ExactWidth2"))
            {
                ExactWidth2 = (int?)info.GetValue("ExactWidth2", typeof(int?));
            }
            if (HasSerializationInfo(info, "HasGraphics"))
            {
                // Written as a plain bool by GetObjectData, so the cast unboxes directly.
                HasGraphics = (bool)info.GetValue("HasGraphics", typeof(bool));
            }
            if (HasSerializationInfo(info, "Height"))
            {
                Height = (int?)info.GetValue("Height", typeof(int?));
            }
            if (HasSerializationInfo(info, "InOut"))
            {
                InOut = (int?)info.GetValue("InOut", typeof(int?));
            }
            if (HasSerializationInfo(info, "IsConfigurable"))
            {
                IsConfigurable = (bool)info.GetValue("IsConfigurable", typeof(bool));
            }
            if (HasSerializationInfo(info, "IsCatalogConfigurable"))
            {
                IsCatalogConfigurable = (bool)info.GetValue("IsCatalogConfigurable", typeof(bool));
            }
            if (HasSerializationInfo(info, "ItemCode"))
            {
                ItemCode = (string)info.GetValue("ItemCode", typeof(string));
            }
            if (HasSerializationInfo(info, "ItemType"))
            {
                ItemType = (string)info.GetValue("ItemType", typeof(string));
            }
            if (HasSerializationInfo(info, "LongDescription"))
            {
                LongDescription = (string)info.GetValue("LongDescription", typeof(string));
            }
            if (HasSerializationInfo(info, "Name"))
            {
                Name = (string)info.GetValue("Name", typeof(string));
            }
            if (HasSerializationInfo(info, "OrderCode"))
            {
                OrderCode = (string)info.GetValue("OrderCode", typeof(string));
            }
            if (HasSerializationInfo(info, "OrderLineType"))
            {
                OrderLineType = (string)info.GetValue("OrderLineType", typeof(string));
            }
            if (HasSerializationInfo(info, "Ori"))
            {
                Ori = (string)info.GetValue("Ori", typeof(string));
            }
            if (HasSerializationInfo(info, "Pos"))
            {
                Pos = (string)info.GetValue("Pos", typeof(string));
            }
            if (HasSerializationInfo(info, "Price"))
            {
                // A null price stored by GetObjectData comes back as null.
                Price = (decimal?)info.GetValue("Price", typeof(decimal?));
            }
            if (HasSerializationInfo(info, "Quantity"))
            {
                // Read back as uint?, the same type GetObjectData stored.
                Quantity = (uint?)info.GetValue("Quantity", typeof(uint?));
            }
            if (HasSerializationInfo(info, "SessionId"))
            {
                SessionId = (string)info.GetValue("SessionId", typeof(string));
            }
            if (HasSerializationInfo(info, "ShortDescription"))
            {
                ShortDescription = (string)info.GetValue("ShortDescription", typeof(string));
            }
            if (HasSerializationInfo(info, "UpDown"))
            {
                UpDown = (int?)info.GetValue("UpDown", typeof(int?));
            }
            if (HasSerializationInfo(info, "UUID"))
            {
                UUID = (string)info.GetValue("UUID", typeof(string));
            }
            if (HasSerializationInfo(info, "Width"))
            {
                Width = (int?)info.GetValue("Width", typeof(int?));
            }
            if (HasSerializationInfo(info, "Width2"))
            {
                Width2 = (int?)info.GetValue("Width2", typeof(int?));
            }
            if (HasSerializationInfo(info, "SmallImageURL"))
            {
                SmallImageURL = (string)info.GetValue("SmallImageURL", typeof(string));
            }
            if (HasSerializationInfo(info, "MediumImageURL"))
            {
                MediumImageURL = (string)info.GetValue("MediumImageURL", typeof(string));
            }
            if (HasSerializationInfo(info, "LargeImageURL"))
            {
                LargeImageURL = (string)info.GetValue("LargeImageURL", typeof(string));
            }
        }
        #endregion

        /// <summary>
        /// Sets the specified instance of <see cref="System.Runtime.Serialization.SerializationInfo"/> with the information about this <see cref="Product"/> object.
        /// </summary>
        /// <param name="info">The instance of <see cref="System.Runtime.Serialization.SerializationInfo" /> to initialize.</param>
        /// <param name="context">Not used.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each key here must match, with the same casing, the string the deserialization
            // constructor looks for. If one side is renamed, that value is silently dropped on
            // load, because a missing key is skipped.
            info.AddValue("Attributes", Attributes);
            info.AddValue("BehaviorTaxon", BehaviorTaxon);
            info.AddValue("BlindPull", BlindPull);
            // The whole CatalogVersion object is stored with the product, not just a reference to
            // it.
            info.AddValue("Catalog", Catalog);
            info.AddValue("ClearanceBack", ClearanceBack);
            info.AddValue("ClearanceBottom", ClearanceBottom);
            info.AddValue("ClearanceFront", ClearanceFront);
            info.AddValue("ClearanceLeft", ClearanceLeft);
            info.AddValue("ClearanceRight", ClearanceRight);
            info.AddValue("ClearanceTop", ClearanceTop);
            info.AddValue("Code", Code);
            info.AddValue("Depth", Depth);
            info.AddValue("Depth2", Depth2);
            info.AddValue("Description", Description);
            info.AddValue("ExactDepth", ExactDepth);
            info.AddValue("ExactDepth2", ExactDepth2);
            info.AddValue("ExactHeight", ExactHeight);
            info.AddValue("ExactWidth", ExactWidth);
            info.AddValue("ExactWidth2", ExactWidth2);
            info.AddValue("HasGraphics", HasGraphics);
            info.AddValue("Height", Height);
            info.AddValue("InOut", InOut);
            info.AddValue("IsConfigurable", IsConfigurable);
            info.AddValue("IsCatalogConfigurable", IsCatalogConfigurable);
            info.AddValue("ItemCode", ItemCode);
            info.AddValue("ItemType", ItemType);
            info.AddValue("LongDescription", LongDescription);
            info.AddValue("Name", Name);
            info.AddValue("OrderCode", OrderCode);
            info.AddValue("OrderLineType", OrderLineType);
            info.AddValue("Ori", Ori);
            info.AddValue("Pos", Pos);
            info.AddValue("Price", Price);
            info.AddValue("Quantity", Quantity);
            info.AddValue("SessionId", SessionId);
            info.AddValue("ShortDescription", ShortDescription);
            info.AddValue("UpDown", UpDown);
            info.AddValue("UUID", UUID);
            info.AddValue("Width", Width);
            info.AddValue("Width2", Width2);
            info.AddValue("SmallImageURL", SmallImageURL);
            info.AddValue("MediumImageURL", MediumImageURL);
            info.AddValue("LargeImageURL", LargeImageURL);
        }

        #region HasSerializationInfo helper method

        /// <summary>
        /// Verify this object is in the info object instance
        /// </summary>
        /// <param name="info">The serialization resident in memory</param>
        /// <param name="propertyKey">The property we are checking for</param>
        /// <returns>does the object exist</returns>
        protected static bool HasSerializationInfo(SerializationInfo info, string propertyKey)
        {
            // Scans every entry from the start on each call. The constructor makes 43 calls, so
            // with a full stream of 43 entries that can mean up to 43 × 43 = 1849 name
            // comparisons.
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Ordinal, case-sensitive comparison: "width" would not match "Width".
                if (enumerator.Current.Name == propertyKey)
                {
                    return true;
                }
            }

            // Reached after the whole stream is walked without a match; the caller then keeps the
            // default.
            return false;
        }

        #endregion

        /// <summary>
        /// Creates a copy of the specified <see cref="Product"/> instance.
        /// </summary>
        /// <param name="source">The instance of <see cref="Product"/> to copy.</param>
        /// <returns>a copy of the specified <see cref="Product"/> instance</returns>
        public static Product Copy(Product source)
        {
            // All copying is done by ProductMgr.CopyProduct; no member of this class takes part.
            return ProductMgr.CopyProduct(source);
        }

        #region CopyProperties

        /// <summary>
        /// Copies the properties of the specified <see cref="Product"/>.
        /// </summary>
        /// <param name="source">The instance of <see cref="Product"/> that is having this object's properties copied.</param>
        /// <returns></returns>
        public Product CopyProperties(Product source)
        {
            // Reads the public properties declared on Product through reflection. Properties that
            // only a subclass adds are not copied, even when this or source is a subclass
            // instance.
            foreach (PropertyInfo prop in typeof(Product).GetProperties())
            {
                // Each value is assigned as it stands, so reference values such as Attributes and
                // Catalog end up shared by both objects rather than duplicated. A null source
                // makes the reflection read throw.
                prop.SetValue(this, prop.GetValue(source, null), null);
            }
            // Returns this so the call can be chained, for example new
            // Product().CopyProperties(p).
            return this;
        }
        #endregion

        /// <summary>
        /// Plain equality leaves out Catalog and the image links, the same members GetHashCode
        /// leaves out, so equal products hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj, false);
        }

        /// <summary>
        /// Checks run in order: null gives false, the same reference gives true, and any object
        /// that is not a Product gives false.
        /// </summary>
        public bool Equals(object obj, bool includeCatalog)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // A subclass instance passes the is test and is compared only on Product members.
            return obj is Product && Equals((Product)obj, includeCatalog);
        }

        /// <summary>
        /// Identity strings (Code, Name, OrderCode, OrderLineType, ItemType, BehaviorTaxon) must
        /// match exactly, so null differs from "". Description texts, Pos and Ori treat null and ""
        /// as equal. Numeric members also match when one is null and the other is zero or less.
        /// </summary>
        private bool Equals(Product other, bool includeCatalog)
        {
            // The && chain stops at the first mismatch. Worked example: Width null against 0
            // passes the second test, because this has no value and the other's value is 0 or
            // less. Width null against 5 fails all three tests, so the products differ.
            if (string.Equals(Code, other.Code)
                && string.Equals(Name, other.Name)
                && string.Equals(OrderCode, other.OrderCode)
                && string.Equals(OrderLineType, other.OrderLineType)
                && (string.Equals(Description, other.Description) || (string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(other.Description)))
                && (string.Equals(LongDescription, other.LongDescription) || (string.IsNullOrEmpty(LongDescription) && string.IsNullOrEmpty(other.LongDescription)))
                && (string.Equals(ShortDescription, other.ShortDescription) || (string.IsNullOrEmpty(ShortDescription) && string.IsNullOrEmpty(other.ShortDescription)))
                && (Width.Equals(other.Width) || !Width.HasValue && other.Width.HasValue && other.Width <= 0 || Width.HasValue && Width <= 0 && !other.Width.HasValue)
                && (Width2.Equals(other.Width2) || !Width2.HasValue && other.Width2.HasValue && other.Width2 <= 0 || Width2.HasValue && Width2 <= 0 && !other.Width2.HasValue)
                && (ExactWidth.Equals(other.ExactWidth) || !ExactWidth.HasValue && other.ExactWidth.HasValue && other.ExactWidth <= 0 || ExactWidth.HasValue && ExactWidth <= 0 && !other.ExactWidth.HasValue)
                && (ExactWidth2.Equals(other.ExactWidth2) || !ExactWidth2.HasValue && other.ExactWidth2.HasValue && other.ExactWidth2 <= 0 || ExactWidth2.HasValue && ExactWidth2 <= 0 && !other.ExactWidth2.HasValue)
                && (Height.Equals(other.Height) || !Height.HasValue && other.Height.HasValue && other.Height <= 0 || Height.HasValue && Height <= 0 && !other.Height.HasValue)
                && (ExactHeight.Equals(other.ExactHeight) || !ExactHeight.HasValue && other.ExactHeight.HasValue && other.ExactHeight <= 0 || ExactHeight.HasValue && ExactHeight <= 0 && !other.ExactHeight.HasValue)
                && (Depth.Equals(other.Depth) || !Depth.HasValue && other.Depth.HasValue && other.Depth <= 0 || Depth.HasValue && Depth <= 0 && !other.Depth.HasValue)
                && (Depth2.Equals(other.Depth2) || !Depth2.HasValue && other.Depth2.HasValue && other.Depth2 <= 0 || Depth2.HasValue && Depth2 <= 0 && !other.Depth2.HasValue)
                && (ExactDepth.Equals(other.ExactDepth) || !ExactDepth.HasValue && other.ExactDepth.HasValue && other.ExactDepth <= 0 || ExactDepth.HasValue && ExactDepth <= 0 && !other.ExactDepth.HasValue)
                && (ExactDepth2.Equals(other.ExactDepth2) || !ExactDepth2.HasValue && other.ExactDepth2.HasValue && other.ExactDepth2 <= 0 || ExactDepth2.HasValue && ExactDepth2 <= 0 && !other.ExactDepth2.HasValue)
                && (ClearanceBack.Equals(other.ClearanceBack) || !ClearanceBack.HasValue && other.ClearanceBack.HasValue && other.ClearanceBack <= 0 || ClearanceBack.HasValue && ClearanceBack <= 0 && !other.ClearanceBack.HasValue)
                && (ClearanceBottom.Equals(other.ClearanceBottom) || !ClearanceBottom.HasValue && other.ClearanceBottom.HasValue && other.ClearanceBottom <= 0 || ClearanceBottom.HasValue && ClearanceBottom <= 0 && !other.ClearanceBottom.HasValue)
                && (ClearanceFront.Equals(other.ClearanceFront) || !ClearanceFront.HasValue && other.ClearanceFront.HasValue && other.ClearanceFront <= 0 || ClearanceFront.HasValue && ClearanceFront <= 0 && !other.ClearanceFront.HasValue)
                && (ClearanceLeft.Equals(other.ClearanceLeft) || !ClearanceLeft.HasValue && other.ClearanceLeft.HasValue && other.ClearanceLeft <= 0 || ClearanceLeft.HasValue && ClearanceLeft <= 0 && !other.ClearanceLeft.HasValue)
                && (ClearanceRight.Equals(other.ClearanceRight) || !ClearanceRight.HasValue && other.ClearanceRight.HasValue && other.ClearanceRight <= 0 || ClearanceRight.HasValue && ClearanceRight <= 0 && !other.ClearanceRight.HasValue)
                && (ClearanceTop.Equals(other.ClearanceTop) || !ClearanceTop.HasValue && other.ClearanceTop.HasValue && other.ClearanceTop <= 0 || ClearanceTop.HasValue && ClearanceTop <= 0 && !other.ClearanceTop.HasValue)
                && (BlindPull.Equals(other.BlindPull) || !BlindPull.HasValue && other.BlindPull.HasValue && other.BlindPull <= 0 || BlindPull.HasValue && BlindPull <= 0 && !other.BlindPull.HasValue)
                && (InOut.Equals(other.InOut) || !InOut.HasValue && other.InOut.HasValue && other.InOut <= 0 || InOut.HasValue && InOut <= 0 && !other.InOut.HasValue)
                && (UpDown.Equals(other.UpDown) || !UpDown.HasValue && other.UpDown.HasValue && other.UpDown <= 0 || UpDown.HasValue && UpDown <= 0 && !other.UpDown.HasValue) 
                && (string.Equals(Pos, other.Pos) || (string.IsNullOrEmpty(Pos) && string.IsNullOrEmpty(other.Pos)))
                && (string.Equals(Ori, other.Ori) || (string.IsNullOrEmpty(Ori) && string.IsNullOrEmpty(other.Ori)))
                && (Price.Equals(other.Price) || !Price.HasValue && other.Price.HasValue && other.Price <= 0 || Price.HasValue && Price <= 0 && !other.Price.HasValue)
                && (Quantity.Equals(other.Quantity) || !Quantity.HasValue && other.Quantity.HasValue && other.Quantity <= 0 || Quantity.HasValue && Quantity <= 0 && !other.Quantity.HasValue)
                && IsConfigurable == other.IsConfigurable
                && IsCatalogConfigurable == other.IsCatalogConfigurable
                && string.Equals(ItemType, other.ItemType)
                && HasGraphics == other.HasGraphics
                && string.Equals(BehaviorTaxon, other.BehaviorTaxon)
                && (!includeCatalog || (object.Equals(Catalog, other.Catalog)
                && string.Equals(SmallImageURL, other.SmallImageURL)
                && string.Equals(MediumImageURL, other.MediumImageURL)
                && string.Equals(LargeImageURL, other.LargeImageURL))))
            {
                // The attribute dictionaries must hold the same entries, in any order.
                return Attributes.Count == other.Attributes.Count && !Attributes.Except(other.Attributes).Any();
            }
            // Reached as soon as any compared member differs; the attribute maps are then never
            // looked at.
            return false;
        }

        /// <summary>
        /// Starts from Code's hash and, for each further member, multiplies the running value by
        /// 397 and XORs in that member's hash. Products that Equals calls equal must give the same
        /// result here.
        /// </summary>
        public override int GetHashCode()
        {
            // Overflow from the repeated multiplication wraps around instead of throwing.
            unchecked
            {
                // A null Code adds 0.
                var hashCode = Code != null ? Code.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (OrderCode != null ? OrderCode.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (OrderLineType != null ? OrderLineType.GetHashCode() : 0);
                // An empty text hashes as null does, as Equals treats the two alike.
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(Description) ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(LongDescription) ? LongDescription.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(ShortDescription) ? ShortDescription.GetHashCode() : 0);
                // A null size hashes as 0, the same as an explicit 0, which Equals treats as equal
                // to null.
                hashCode = (hashCode * 397) ^ (Width ?? 0);
                hashCode = (hashCode * 397) ^ (Width2 ?? 0);
                hashCode = (hashCode * 397) ^ (ExactWidth ?? 0);
                hashCode = (hashCode * 397) ^ (ExactWidth2 ?? 0);
                hashCode = (hashCode * 397) ^ (Height ?? 0);
                hashCode = (hashCode * 397) ^ (ExactHeight ?? 0);
                hashCode = (hashCode * 397) ^ (Depth ?? 0);
                hashCode = (hashCode * 397) ^ (Depth2 ?? 0);
                hashCode = (hashCode * 397) ^ (ExactDepth ?? 0);
                hashCode = (hashCode * 397) ^ (ExactDepth2 ?? 0);
                hashCode = (hashCode * 397) ^ (ClearanceBack ?? 0);
                hashCode = (hashCode * 397) ^ (ClearanceBottom ?? 0);
                hashCode = (hashCode * 397) ^ (ClearanceFront ?? 0);
                hashCode = (hashCode * 397) ^ (ClearanceLeft ?? 0);
                hashCode = (hashCode * 397) ^ (ClearanceRight ?? 0);
                hashCode = (hashCode * 397) ^ (ClearanceTop ?? 0);
                hashCode = (hashCode * 397) ^ (BlindPull ?? 0);
                hashCode = (hashCode * 397) ^ (InOut ?? 0);
                hashCode = (hashCode * 397) ^ (UpDown ?? 0);
                // Hashes the nullable decimal; a null price adds 0.
                hashCode = (hashCode * 397) ^ (Price != null ? Price.GetHashCode() : 0);
                // The unsigned quantity is cast to int under unchecked, so 4294967295 becomes -1
                // instead of overflowing.
                hashCode = (hashCode * 397) ^ (int)(Quantity ?? 0);
                // Each flag adds its bool hash, so flipping one changes the result.
                hashCode = (hashCode * 397) ^ IsConfigurable.GetHashCode();
                hashCode = (hashCode * 397) ^ IsCatalogConfigurable.GetHashCode();
                hashCode = (hashCode * 397) ^ (ItemType != null ? ItemType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ HasGraphics.GetHashCode();
                hashCode = (hashCode * 397) ^ (BehaviorTaxon != null ? BehaviorTaxon.GetHashCode() : 0);
                // The image links are left out, as plain Equals leaves them out.
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(Pos) ? Pos.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(Ori) ? Ori.GetHashCode() : 0);
                // The entry count, which equal dictionaries share whatever their order.
                hashCode = (hashCode * 397) ^ (Attributes != null ? Attributes.Count : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Converts this product object into XML (serialization)
        /// </summary>
        /// <returns>This product object encoded as an XML string.</returns>
        public virtual string ToXML()
        {
            // The wrapper from ToJSON gives the JSON a single root property, which
            // DeserializeXmlNode needs when no root name is given; the root element is named
            // Product.
            XmlDocument doc = JsonConvert.DeserializeXmlNode(ToJSON());

            XmlDocument xmlDoc = new XmlDocument();
            // Writes a declaration with version 1.0, encoding utf-8 and standalone "no".
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "no");
            xmlDoc.AppendChild(xmldecl);

            // Looks up the root by the fixed name Product, the same name ToJSON uses, so a
            // subclass instance also ends up under a Product element.
            XmlNode node = doc.SelectSingleNode(typeof(Product).Name);
            // Deep-copies the node into the new document, because a node owned by another
            // XmlDocument can't be appended directly.
            XmlNode newnode = xmlDoc.ImportNode(node, true);
            xmlDoc.AppendChild(newnode);
            // OuterXml gives the declaration and the element as one string, with no indentation.
            var xml = xmlDoc.OuterXml;
            return xml;
        }

        internal virtual string ToJSON()
        {
            // Newtonsoft.Json serializes the object's runtime type, so properties a subclass adds
            // also appear in the output.
            var json = JsonConvert.SerializeObject(this);
            // Wraps the object under a single property, for example {"Product":{...}}, which ToXML
            // turns into the root element.
            return "{\"" + typeof(Product).Name + "\":" + json + "}";
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Either value is enough to use this form. For example, Name "Base" with SessionId
            // null gives "Base - ".
            if (!string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(SessionId))
            {
                return Name + " - " + SessionId;
            }
            // This branch is reached only when both Name and SessionId are null or empty. It reads
            // Catalog and Catalog.Company to build "company : catalog : code"; a missing one
            // prints as empty.
            return Catalog?.Company?.Code + " : " + Catalog?.Code + " : " + Code;
        }
    }
    #endregion
}
