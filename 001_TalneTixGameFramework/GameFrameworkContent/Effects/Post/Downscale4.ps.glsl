varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 texel = 1.0 / gSourceDimensions;
    vec4 sum = vec4(0.0);
    for (int x = 0; x < 4; x++)
        for (int y = 0; y < 4; y++)
            sum += texture2D(SpriteTex, vTexCoord0.xy + (vec2(float(x), float(y)) - 1.5) * texel);
    gl_FragColor = sum / 16.0;
}
