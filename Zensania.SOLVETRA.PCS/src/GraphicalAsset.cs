using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Text;

namespace Zensania.SOLVETRA.PCS
{
    public sealed class GraphicalAsset
    {
        #region Properties

        /// <summary>
        /// Object identifier.
        /// </summary>
        public uint? Id { get; internal set; }

        /// <summary>
        /// Parent object identifier.
        /// </summary>
        public uint? ParentId { get; internal set; }

        /// <summary>
        /// Identifier within a library. If the graphical asset is downloaded from the 3D model repository, this can
        /// be used as a PID to download the 3D model.
        /// </summary>
        public string Shape { get; internal set; }

        /// <summary>
        /// Shape type.
        /// </summary>
        public ShapeType ShapeType { get; internal set; }

        /// <summary>
        /// Object type as a string.
        /// </summary>
        public string ItemType { get; internal set; }

        /// <summary>
        /// Object orientation. Defined in radians.
        /// </summary>
        public Vector3D Orientation { get; internal set; }

        /// <summary>
        /// Object position. This value is an offset from the center of the container in which it is located. If
        /// positioned in a nest, this value is an offset from the center of the nest. Represented in millimeters
        /// (mm).
        /// </summary>
        public Point3D Position { get; internal set; }

        /// <summary>
        /// Graphical asset state. It is used to control the status of requests to download missing graphical data.
        /// </summary>
        public GraphicalAssetState State { get; internal set; }
        /// <summary>
        /// Where the shape file can be fetched; its file name names the shape.
        /// </summary>
        public string ShapeUrl { get; internal set; }
        /// <summary>
        /// The shape file itself in Base64, when the page sends it inline.
        /// </summary>
        public string Shape64 { get; internal set; }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicalAsset" /> class.
        /// </summary>
        /// <param name="dynJson">Dynamic JSON data.</param>
        /// <param name="shapeType">Graphical asset shape type.</param>
        /// <exception cref="ArgumentNullException">Thrown when dynamic JSON data is null.</exception>
        internal GraphicalAsset(dynamic dynJson, ShapeType shapeType)
        {
            if (dynJson == null)
            {
                throw new ArgumentNullException(nameof(dynJson), "Invalid dynamic JSON for building GraphicalAsset!");
            }

            Id = dynJson.id;
            ParentId = dynJson.parentId;
            Shape = dynJson.jsonData?.ToString() ?? "";
            ShapeType = shapeType;
            ItemType = dynJson.itemType ?? "";
            ShapeUrl = dynJson.shapeUrl ?? "";
            Shape64 = dynJson.shape64 ?? "";
            // Valid is the default state; it is changed only by the shape check at the end.
            State = GraphicalAssetState.Valid;
            Orientation = null;

            #region Orientation

            if (dynJson.ori != null)
            {
                // The ori value is turned back into text and parsed again so that x, y and z can
                // be read as a separate dynamic object; a missing ori leaves Orientation null.
                dynamic ori = JsonConvert.DeserializeObject(dynJson.ori.ToString());

                if (ori != null)
                {
                    Orientation = new Vector3D();
                    
                    if (ori.x != null)
                    {
                        // Each axis is parsed from its text form under the current culture; an
                        // axis missing from the JSON stays at its Vector3D default.
                        Orientation.X = Convert.ToSingle(ori.x.ToString());
                    }
                    if (ori.y != null)
                    {
                        Orientation.Y = Convert.ToSingle(ori.y.ToString());
                    }
                    if (ori.z != null)
                    {
                        Orientation.Z = Convert.ToSingle(ori.z.ToString());
                    }
                }
            }

            #endregion Orientation

            Position = null;

            #region Position

            if (dynJson.pos != null)
            {
                dynamic pos = JsonConvert.DeserializeObject(dynJson.pos.ToString());

                if (pos != null)
                {
                    Position = new Point3D();

                    if (pos.x != null)
                    {
                        // Position is in whole millimeters, so a fractional value such as "12.5"
                        // makes Convert.ToInt32 throw rather than round.
                        Position.X = Convert.ToInt32(pos.x.ToString());
                    }
                    if (pos.y != null)
                    {
                        Position.Y = Convert.ToInt32(pos.y.ToString());
                    }
                    if (pos.z != null)
                    {
                        Position.Z = Convert.ToInt32(pos.z.ToString());
                    }
                }
            }

            #endregion Position

            // Shape is set from jsonData above, so an asset with no shape data ends up in
            // DownloadError even though every other field was read.
            if (String.IsNullOrEmpty(Shape))
            {
                State = GraphicalAssetState.DownloadError;
            }
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Gets a JSON representation of the graphical asset.
        /// </summary>
        /// <returns>JSON representation of the graphical asset.</returns>
        internal string ToJSON()
        {
            string json = JsonConvert.SerializeObject(this);
            // The serialized asset is wrapped under the type name, so the output reads
            // {"GraphicalAsset":{...}}.
            json = "{\"" + typeof(GraphicalAsset).Name + "\":" + json + "}";

            return json;
        }

        /// <summary>
        /// Gets a string representation of the graphical asset.
        /// </summary>
        /// <returns>String representation of the graphical asset.</returns>
        public override string ToString()
        {
            // 1500 is only an initial capacity; the builder grows past it when needed.
            StringBuilder sb = new StringBuilder(1500);

            // Every public property is listed, so a property added later appears in this text
            // automatically; a null value prints as [Name:].
            foreach (PropertyInfo propInfo in typeof(GraphicalAsset).GetProperties())
            {
                object val = propInfo.GetValue(this);
                sb.AppendFormat("[{0}:{1}] ", propInfo.Name, val ?? "");
            }

            return sb.ToString();
        }

        #endregion Methods
    }
}
