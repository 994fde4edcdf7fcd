using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ObtaZo;
using Xunit;

namespace Tests.ObtaZo
{
    public class TriangleTests
    {
        // A right triangle in the plane z = 0.
        static Triangle MakeTriangle()
        {
            return new Triangle(new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 4, 0));
        }

        [Fact]
        public void CheckCollisionGivesTheHitDistanceAndPoint()
        {
            TriangleCollision hit = MakeTriangle().CheckCollision(new Ray(new Vector3(1, 1, 5), Vector3.Forward), 0, 100);

            Assert.NotNull(hit);
            Assert.Equal(5f, hit.Distance, 4);
            Assert.Equal(new Vector3(1, 1, 0), hit.IntersectionPoint);
        }

        [Fact]
        public void CheckCollisionMisses()
        {
            Triangle triangle = MakeTriangle();
            // beside the triangle
            Assert.Null(triangle.CheckCollision(new Ray(new Vector3(3, 3, 5), Vector3.Forward), 0, 100));
            // a hit nearer than the minimum and one farther than the maximum distance
            Assert.Null(triangle.CheckCollision(new Ray(new Vector3(1, 1, 5), Vector3.Forward), 6, 100));
            Assert.Null(triangle.CheckCollision(new Ray(new Vector3(1, 1, 5), Vector3.Forward), 0, 4));
            // the plane behind the ray
            Assert.Null(triangle.CheckCollision(new Ray(new Vector3(1, 1, 5), Vector3.Backward), 0, 100));
            // parallel to the plane, above it and in it
            Assert.Null(triangle.CheckCollision(new Ray(new Vector3(1, 1, 5), Vector3.Right), 0, 100));
            Assert.Null(triangle.CheckCollision(new Ray(new Vector3(-1, 1, 0), Vector3.Right), 0, 100));
        }

        [Fact]
        public void TriangleStructIntersectsBoxesItCrosses()
        {
            TriangleStruct triangle = new TriangleStruct(new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 4, 0));

            Assert.True(triangle.Intersects(new BoundingBox(new Vector3(0.5f, 0.5f, -1), new Vector3(1, 1, 1))));
            // touching a face counts
            Assert.True(triangle.Intersects(new BoundingBox(new Vector3(1, 1, 0), new Vector3(2, 2, 1))));
            // off the plane, and in the plane beyond the long edge (only an edge axis separates it)
            Assert.False(triangle.Intersects(new BoundingBox(new Vector3(0, 0, 1), new Vector3(1, 1, 2))));
            Assert.False(triangle.Intersects(new BoundingBox(new Vector3(3, 3, -1), new Vector3(4, 4, 1))));
        }

        [Fact]
        public void TriangleTypeReaderReadsThreePointsInOrder()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (float f in new float[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 })
            {
                writer.Write(f);
            }
            stream.Position = 0;

            Triangle triangle = (Triangle)new TriangleTypeReader().Read(new ContentReader(stream), null);

            Assert.Equal(new Vector3(1, 2, 3), triangle.P0);
            Assert.Equal(new Vector3(4, 5, 6), triangle.P1);
            Assert.Equal(new Vector3(7, 8, 9), triangle.P2);
        }
    }
}
