/*
 * Builds a fixed tree of equal cubes over a box of space and files game objects into the leaf
 * cubes their bounding spheres touch, so a caller can fetch only the cells near a given box or
 * sphere. The tree is built once in the constructor. UpdatePosition then shifts every box by an
 * offset and empties the leaf lists, so objects must be added again with AddObject. Only leaves
 * ever hold objects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RENNOTIA
{
    class OCTreeNode
    {
        #region Fields

        private BoundingBox boundingBox;

        /// <summary>
        /// The default is always overwritten, because the constructor takes the limit as a
        /// parameter.
        /// </summary>
        private float maxBoxDimension = 64;

        private OCTreeNode[] subNodes;

        /// <summary>
        /// Starts at zero and changes only by the offsets UpdatePosition adds, so it is the total
        /// shift since construction, not a corner of the box.
        /// </summary>
        private Vector3 position;

        private List<GameObject> gameObjects = new List<GameObject>();

        #endregion //Fields

        #region Properties

        public List<GameObject> GameObjects
        {
            get
            {
                return this.gameObjects;
            }
        }

        public Vector3 Position
        {
            get
            {
                return this.position;
            }
        }

        #endregion //Properties


        #region Constructor

        public OCTreeNode(BoundingBox boundingBox, float maxBoxDimension)
        {
            this.boundingBox = boundingBox;
            this.maxBoxDimension = maxBoxDimension;

            // Only the X extent is compared, and children halve every side, so a cubic root stays
            // cubic. Example: width 256 with limit 64 splits into 128, which splits into 64; 64 is
            // not greater than 64, so there are two levels and 64 leaves.
            if (boundingBox.Max.X - boundingBox.Min.X > maxBoxDimension)
            {
                CreateSubNodes();
            }
        }

        #endregion //Constructor

        protected void CreateSubNodes()
        {
            subNodes = new OCTreeNode[8];

            float minX = boundingBox.Min.X;
            float minY = boundingBox.Min.Y;
            float minZ = boundingBox.Min.Z;

            float midX = boundingBox.Min.X + (boundingBox.Max.X - boundingBox.Min.X) * 0.5f;
            float midY = boundingBox.Min.Y + (boundingBox.Max.Y - boundingBox.Min.Y) * 0.5f;
            float midZ = boundingBox.Min.Z + (boundingBox.Max.Z - boundingBox.Min.Z) * 0.5f;

            float maxX = boundingBox.Max.X;
            float maxY = boundingBox.Max.Y;
            float maxZ = boundingBox.Max.Z;


            // The child index encodes which half each axis takes: upper Z adds 1, upper X adds 2
            // and upper Y adds 4, so subNodes[5] has lower X and upper Y and Z. Neighbouring
            // children share their midpoint faces.
            BoundingBox newBoundingBox1 = new BoundingBox(new Vector3(minX, minY, minZ), new Vector3(midX, midY, midZ));
            BoundingBox newBoundingBox2 = new BoundingBox(new Vector3(minX, minY, midZ), new Vector3(midX, midY, maxZ));
            BoundingBox newBoundingBox3 = new BoundingBox(new Vector3(midX, minY, minZ), new Vector3(maxX, midY, midZ));
            BoundingBox newBoundingBox4 = new BoundingBox(new Vector3(midX, minY, midZ), new Vector3(maxX, midY, maxZ));
            BoundingBox newBoundingBox5 = new BoundingBox(new Vector3(minX, midY, minZ), new Vector3(midX, maxY, midZ));
            BoundingBox newBoundingBox6 = new BoundingBox(new Vector3(minX, midY, midZ), new Vector3(midX, maxY, maxZ));
            BoundingBox newBoundingBox7 = new BoundingBox(new Vector3(midX, midY, minZ), new Vector3(maxX, maxY, midZ));
            BoundingBox newBoundingBox8 = new BoundingBox(new Vector3(midX, midY, midZ), new Vector3(maxX, maxY, maxZ));

            subNodes[0] = new OCTreeNode(newBoundingBox1, maxBoxDimension);
            subNodes[1] = new OCTreeNode(newBoundingBox2, maxBoxDimension);
            subNodes[2] = new OCTreeNode(newBoundingBox3, maxBoxDimension);
            subNodes[3] = new OCTreeNode(newBoundingBox4, maxBoxDimension);
            subNodes[4] = new OCTreeNode(newBoundingBox5, maxBoxDimension);
            subNodes[5] = new OCTreeNode(newBoundingBox6, maxBoxDimension);
            subNodes[6] = new OCTreeNode(newBoundingBox7, maxBoxDimension);
            subNodes[7] = new OCTreeNode(newBoundingBox8, maxBoxDimension);
             
        }

        /// <summary>
        /// Moves the whole subtree rigidly. Interior nodes only recurse, because AddObject never
        /// stores objects above leaf level, so clearing the leaves empties the tree.
        /// </summary>
        public void UpdatePosition(Vector3 offset)
        {
            position += offset;
            boundingBox.Min += offset;
            boundingBox.Max += offset;

            if (subNodes != null)
            {
                for (int i = 0; i < 8; i++)
                {
                    subNodes[i].UpdatePosition(offset);
                }
            }
            else
            {
                gameObjects.Clear();
            }
        }

        public void AddObject(GameObject gameObject)
        {
            // An object whose sphere misses this box is dropped without an error, so anything
            // outside the root box is never filed. A sphere that crosses a shared face goes into
            // every leaf it touches, so the same object can appear in several leaves.
            if (gameObject.BoundingSphere.Intersects(boundingBox))
            {
                if (subNodes == null)
                {
                    gameObjects.Add(gameObject);
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        subNodes[i].AddObject(gameObject);
                    }
                }
            }

        }

        /// <summary>
        /// Appends to the list without clearing it first. Each leaf whose box intersects the query
        /// box is added at most once per call, since each leaf is visited once.
        /// </summary>
        public void GetCollisionNodes(BoundingBox objectBoundingBox, List<OCTreeNode> nodes)
        {
            if (objectBoundingBox.Intersects(boundingBox))
            {
                if (subNodes == null)
                {
                    nodes.Add(this);
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        subNodes[i].GetCollisionNodes(objectBoundingBox, nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the box version, testing a sphere against each node's box.
        /// </summary>
        public void GetCollisionNodes(BoundingSphere objectBoundingSphere, List<OCTreeNode> nodes)
        {
            if (objectBoundingSphere.Intersects(boundingBox))
            {
                if (subNodes == null)
                {
                    nodes.Add(this);
                }
                else
                {
                    for (int i = 0; i < 8; i++)
                    {
                        subNodes[i].GetCollisionNodes(objectBoundingSphere, nodes);
                    }
                }
            }
        }

    }
}
