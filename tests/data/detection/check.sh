#!/bin/sh
# Detection program of the tests: exits with the code it is given.
exit "$1"
