#!/usr/bin/env python3
"""Stand-in SD card: writes the card image X.img that stubs/kernel32.c serves as drive X.

usage: make_card_image.py DIR LETTER PRODUCT LIFE1 LIFE2 SPARE [CHARACTER_CODE]

The signature page (page 1 of 512 bytes) holds the character code at 0, life
information 1 and 2 (UInt64, little endian) at 16 and 24, the spare block rate
(1 byte) at 84 and the product name (16 bytes ASCII) at 192, as the helper's
ReadSDSigunatureCommandInfo reads them.
"""
import os, struct, sys

PAGE, SIGNATURE_PAGE = 512, 1

def main(folder, letter, product, life1, life2, spare, code='SDZ FOR SONY V03'):
    page = bytearray(PAGE)
    page[0:16] = code.encode('ascii')[:16].ljust(16, b' ')
    page[16:24] = struct.pack('<Q', int(life1))
    page[24:32] = struct.pack('<Q', int(life2))
    page[84] = int(spare)
    page[192:208] = product.encode('ascii')[:16].ljust(16, b'\0')
    image = bytearray(PAGE * 8)
    image[PAGE * SIGNATURE_PAGE:PAGE * (SIGNATURE_PAGE + 1)] = page
    os.makedirs(folder, exist_ok=True)
    with open(os.path.join(folder, letter.upper() + '.img'), 'wb') as f:
        f.write(image)

if __name__ == '__main__':
    if len(sys.argv) not in (7, 8):
        sys.exit(__doc__)
    main(*sys.argv[1:])
