World Matrix
View Matrix
Projection Matrix
Multiplier Single
Texture Texture2D
vertex:
attribute vec4 position;
attribute vec4 texcoord;
varying vec2 uv;
void main()
{
    // The beam's texture scrolls along its length as the multiplier swings.
    uv = vec2(texcoord.x, texcoord.y + Multiplier * 0.1);
    gl_Position = position * World * View * Projection;
    POSFIXUP;
}
pixel:
varying vec2 uv;
void main()
{
    gl_FragColor = texture2D(Texture, uv);
}
