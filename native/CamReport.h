/* Common declarations of the native libraries of CamReport. */
#ifndef CAMREPORT_H
#define CAMREPORT_H

#include <stdint.h>

/* Default calling convention of DllImport on x86 Windows; names are exported undecorated by the .def files. */
#ifdef _WIN32
#define APPEL __stdcall
#define EXPORT
#else
#define APPEL
#define EXPORT __attribute__((visibility("default")))
#endif

/* Model/Images/Couleur.cs: sequential, 4 bytes. */
typedef struct
{
    uint8_t A;
    uint8_t R;
    uint8_t G;
    uint8_t B;
} Couleur;

#endif
