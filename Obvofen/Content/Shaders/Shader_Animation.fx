World Matrix
View Matrix
Projection Matrix
Frame Single
InstanceTexture Texture2D
vertex:
attribute vec4 position;
attribute vec4 texcoord;
varying vec2 uv;
void main()
{
    // The sheet holds 16 frames in a 4 x 4 grid, read left to right, top to bottom.
    float frame = floor(mod(Frame, 16.0));
    uv = (texcoord.xy + vec2(mod(frame, 4.0), floor(frame / 4.0))) * 0.25;
    gl_Position = position * World * View * Projection;
    POSFIXUP;
}
pixel:
varying vec2 uv;
void main()
{
    gl_FragColor = texture2D(InstanceTexture, uv);
}
