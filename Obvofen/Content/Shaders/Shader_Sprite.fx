World Matrix
View Matrix
Projection Matrix
ShipPosition Vector3
DiffuseColor Vector4
Opacity Single
FarPlane Single
Texture Texture2D
vertex:
attribute vec4 position;
attribute vec4 texcoord;
varying vec2 uv;
varying float fade;
void main()
{
    vec4 world = position * World;
    fade = 1.0 - clamp(distance(world.xyz, ShipPosition) / FarPlane, 0.0, 1.0);
    uv = texcoord.xy;
    gl_Position = world * View * Projection;
    POSFIXUP;
}
pixel:
varying vec2 uv;
varying float fade;
void main()
{
    gl_FragColor = texture2D(Texture, uv) * DiffuseColor * (Opacity * fade);
}
