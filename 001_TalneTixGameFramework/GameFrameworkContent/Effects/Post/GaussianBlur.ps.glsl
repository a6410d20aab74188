varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    // A symmetric kernel: tap 0 once, taps 1-5 at +offset and -offset. Dividing by the weights
    // taken keeps the brightness where the radius reaches past the last tap.
    vec4 color = texture2D(SpriteTex, vTexCoord0.xy + gSampleOffsets(0)) * gSampleWeights(0);
    float total = gSampleWeights(0);
    for (int i = 1; i < 6; i++)
    {
        color += (texture2D(SpriteTex, vTexCoord0.xy + gSampleOffsets(i)) +
                  texture2D(SpriteTex, vTexCoord0.xy - gSampleOffsets(i))) * gSampleWeights(i);
        total += 2.0 * gSampleWeights(i);
    }
    gl_FragColor = color / total;
}
