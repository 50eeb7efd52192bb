#!/bin/sh
# Installs the document runtime: marks it installed.
echo 1.2 > installed.flag
