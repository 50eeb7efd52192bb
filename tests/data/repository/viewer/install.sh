#!/bin/sh
# Installs the document viewer: marks it installed.
echo 2.0 > installed.flag
