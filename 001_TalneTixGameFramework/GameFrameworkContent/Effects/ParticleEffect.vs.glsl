varying vec4 vColor;
varying vec4 vTexCoord;

void main()
{
    // Each particle lives a little longer or shorter by its own random value.
    float age = (gCurrentTime - vs_time.x) * (1.0 + vs_random.x * gDurationRandomness);
    float t = clamp(age / gDuration, 0.0, 1.0);

    // The velocity eases from its start to gEndVelocity times it over the particle's life.
    vec3 position = vs_position.xyz
        + vs_velocity.xyz * gDuration * (t + (gEndVelocity - 1.0) * t * t * 0.5)
        + 0.5 * gGravity * age * age;

    float size = mix(mix(gStartSize.x, gStartSize.y, vs_random.y), mix(gEndSize.x, gEndSize.y, vs_random.y), t);
    float angle = mix(gRotateSpeed.x, gRotateSpeed.y, vs_random.z) * age;
    vec2 corner = vec2(vs_corner.x * cos(angle) - vs_corner.y * sin(angle), vs_corner.x * sin(angle) + vs_corner.y * cos(angle));

    vec4 viewPosition = vec4(position, 1.0) * gViewXf;
    viewPosition.xy += corner * size * 0.5;
    gl_Position = viewPosition * gProjXf;

    // Fades in quickly and out slowly, brightened or dimmed by gAlphaAdjustment.
    vColor = mix(gMinColor, gMaxColor, vs_random.w);
    vColor.a *= clamp(t * (1.0 - t) * (1.0 - t) * 6.7 + gAlphaAdjustment, 0.0, 1.0);
    vTexCoord = vec4((vs_corner.xy + 1.0) * 0.5, 0.0, 0.0);
    POS_FIXUP
}
