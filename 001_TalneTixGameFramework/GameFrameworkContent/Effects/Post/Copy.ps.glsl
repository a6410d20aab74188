varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTex, vTexCoord0.xy) * vFrontColor;
    if (gDiscardAlpha && color.a == 0.0)
        discard;
    gl_FragColor = color;
}
