World Matrix
View Matrix
Projection Matrix
ShipPosition Vector3
DiffuseColor Vector4
FarPlane Single
vertex:
attribute vec4 position;
attribute vec4 color;
varying float fade;
void main()
{
    vec4 world = position * World;
    // Lines fade out with their distance from the ship, reaching nothing at the far plane.
    fade = 1.0 - clamp(distance(world.xyz, ShipPosition) / FarPlane, 0.0, 1.0);
    gl_Position = world * View * Projection;
    POSFIXUP;
}
pixel:
varying float fade;
void main()
{
    gl_FragColor = DiffuseColor * fade;
}
