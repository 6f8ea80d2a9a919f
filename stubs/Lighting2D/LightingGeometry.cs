// Stand-in for the 2D lighting asset's geometry types (Pair2D, Polygon2D, MeshVertices, MeshObject): the game only holds them in fields, so they are empty.
public class Pair2D
{
}

public class Polygon2D
{
}

public class MeshVertices
{
}

public class MeshObject
{
}
