varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTex, vTexCoord0.xy);
    gl_FragColor = vec4(max(color.rgb - gBloomThreshold, 0.0) / (1.0 - gBloomThreshold), 1.0);
}
