/* native SDK stand-in: filled below */
