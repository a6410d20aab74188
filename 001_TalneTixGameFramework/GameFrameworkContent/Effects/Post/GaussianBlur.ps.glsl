varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = vec4(0.0);
    for (int i = 0; i < 6; i++)
        color += texture2D(SpriteTex, vTexCoord0.xy + gSampleOffsets(i)) * gSampleWeights(i);
    gl_FragColor = color;
}
