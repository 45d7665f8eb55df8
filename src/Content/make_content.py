#!/usr/bin/env python3
"""Writes the game's placeholder content beside this file: blank textures, zone maps of plain
floor, silent sounds and music, and the grayscale effect (an XNB wrapping an MGFX effect whose
pixel shader is the GLSL below). Run it again after changing it; its output is committed."""
import os, struct, zlib

HERE = os.path.dirname(os.path.abspath(__file__))


def write(rel, data):
    path = os.path.join(HERE, rel)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def png(w, h, pixel, paint=None):
    """An RGBA PNG of w x h filled with pixel; paint(x, y) may return another pixel."""
    rows = []
    for y in range(h):
        if paint:
            row = b''.join(bytes(paint(x, y) or pixel) for x in range(w))
        else:
            row = bytes(pixel) * w
        rows.append(b'\0' + row)
    def chunk(kind, body):
        return struct.pack('>I', len(body)) + kind + body + struct.pack('>I', zlib.crc32(kind + body))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(b''.join(rows), 9)) + chunk(b'IEND', b''))


def s7(n):
    out = b''
    while True:
        b = n & 0x7f
        n >>= 7
        if n:
            out += bytes([b | 0x80])
        else:
            return out + bytes([b])


def sstr(s):
    b = s.encode('utf-8')
    return s7(len(b)) + b


def xnb(reader, body):
    payload = s7(1) + sstr('Microsoft.Xna.Framework.Content.' + reader) + struct.pack('<i', 0) + s7(0) + s7(1) + body
    return b'XNBd' + bytes([5, 0]) + struct.pack('<i', 10 + len(payload)) + payload


def silence(ms=50, rate=22050):
    frames = rate * ms // 1000
    fmt = struct.pack('<HHIIHHH', 1, 1, rate, rate * 2, 2, 16, 0)
    return xnb('SoundEffectReader', struct.pack('<i', len(fmt)) + fmt + struct.pack('<i', frames * 2)
               + b'\0' * frames * 2 + struct.pack('<iii', 0, frames, ms))


# brightness scales the colour, saturation mixes grey (0) with the colour (1), and below the
# height darkstart (0 top, 1 bottom) the picture fades to black.
GLSL = """#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif
uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
	float grey = dot(c.rgb, vec3(0.299, 0.587, 0.114));
	vec3 rgb = mix(vec3(grey), c.rgb, ps_uniforms_vec4[0].y) * ps_uniforms_vec4[0].x;
	rgb *= 1.0 - clamp((vTexCoord0.y - ps_uniforms_vec4[0].z) / max(1.0 - ps_uniforms_vec4[0].z, 0.001), 0.0, 1.0);
	gl_FragColor = vec4(rgb, c.a);
}
"""


def effect():
    floats = ['brightness', 'saturation', 'darkstart']
    body = struct.pack('<i', 1) + sstr('ps_uniforms_vec4') + struct.pack('<hi', 16, len(floats))
    for i in range(len(floats)):
        body += struct.pack('<iH', i, i * 4)
    code = GLSL.encode('ascii')
    body += struct.pack('<i', 1) + bytes([0]) + struct.pack('<i', len(code)) + code
    body += bytes([1, 0, 0, 0, 0]) + sstr('ps_s0') + bytes([len(floats)])   # sampler: 2D, slots 0, no state
    body += bytes([1, 0]) + bytes([0])                                      # constant buffer 0; no attributes
    params = b''
    for name in floats:
        params += bytes([0, 3]) + sstr(name) + sstr('') + struct.pack('<i', 0) + bytes([1, 1]) + struct.pack('<iif', 0, 0, 1.0)
    params += bytes([3, 7]) + sstr('Texture') + sstr('') + struct.pack('<i', 0) + bytes([0, 0]) + struct.pack('<ii', 0, 0)
    body += struct.pack('<i', len(floats) + 1) + params
    body += struct.pack('<i', 1) + sstr('Grayscale') + struct.pack('<ii', 0, 1)
    body += sstr('P0') + struct.pack('<iii', 0, -1, 0) + bytes([0, 0, 0])
    blob = b'MGFX' + bytes([10, 0]) + struct.pack('<I', zlib.crc32(body)) + body + b'MGFX'
    return xnb('EffectReader', struct.pack('<i', len(blob)) + blob)


BLANK = (96, 96, 112, 200)
TEXTURES = {'tiles': (1024, 1024), 'ui': (1024, 1024), 'chars': (1024, 1024), 'mobs': (1024, 1024),
            'items': (832, 448), 'main': (960, 540)}
for scene in ('grass', 'hall', 'snow', 'trees', 'uw', 'desert', 'cave', 'water'):
    TEXTURES['scene_' + scene] = (700, 400)
for name, (w, h) in TEXTURES.items():
    write('textures/%s.png' % name, png(w, h, BLANK))

# zone: map size (load_zone_data); every cell the walkable floor colour of base tile 19
FLOOR = (117, 76, 36, 255)
# sea: a colour of no base tile, drawn as the zone's tile_bg; solid on foot in zone 1, open to a boat,
# and play_loop counts it as water for fishing
SEA = (0, 60, 140, 255)
SIZES = {0: 64, 1: 512, 2: 32, 3: 32, 4: 64, 5: 32, 6: 64, 7: 64, 8: 64, 9: 32, 10: 64, 11: 16, 12: 64,
         13: 128, 14: 128, 15: 128, 16: 256, 17: 64, 18: 32, 19: 32, 20: 256, 21: 64, 22: 64, 23: 64,
         24: 256, 25: 256, 26: 128, 27: 128, 29: 64, 30: 128, 31: 128, 32: 128, 33: 64, 34: 128,
         35: 128, 36: 64, 37: 256, 38: 256, 39: 512, 40: 32, 41: 64, 42: 32, 43: 64, 44: 32, 45: 64,
         46: 32, 47: 64, 48: 32, 49: 64, 50: 256}
for z, size in SIZES.items():
    paint = None
    if z == 1:   # a pond south of where the party enters the overworld (261, 321); Larkwood's dock
        # (256, 325) is on its north shore, the boat's spot below it, with land west of that spot
        paint = lambda x, y: SEA if 256 <= x <= 267 and 326 <= y <= 332 else None
    write('maps/map_%d.png' % z, png(size, size, FLOOR, paint))

SOUNDS = ['button', 'text', 'unlock', 'item', 'coins', 'break_barrel', 'explode', 'door', 'run',
          'encounter', 'equip', 'crit', 'cast', 'mob_attack', 'me_attack', 'mob_hit_0', 'player_hit_0',
          'spell_good', 'rest', 'portal', 'spell_bad', 'block', 'miss', 'spell_good_instant',
          'spell_bad_ae', 'spell_bad_instant', 'levelup', 'discover', 'push', 'stairs']
for name in SOUNDS:
    write('sounds/s_%s.xnb' % name, silence())
for n in range(12):
    write('sounds/m_%d.xnb' % n, silence())

write('shaders/grayscale.xnb', effect())
