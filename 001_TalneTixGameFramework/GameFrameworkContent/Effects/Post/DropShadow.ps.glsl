varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 texel = 1.0 / gResolution;
    vec4 color = texture2D(SpriteTex, vTexCoord0.xy);
    float shadow = 0.0;
    for (int x = 1; x <= 3; x++)
        for (int y = 1; y <= 3; y++)
            shadow += texture2D(SpriteTex, vTexCoord0.xy - vec2(float(x), float(y)) * texel).a;
    shadow = shadow / 9.0 * 0.6;
    gl_FragColor = vec4(color.rgb * color.a, color.a + shadow * (1.0 - color.a)) * vFrontColor;
}
